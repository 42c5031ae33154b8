<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.bulktime" %>
<html>
<head>
	<title>Track-IT Web edition - Bulk time</title>
	<script type="text/javascript">
	// a day box was clicked: post the form so that the page shows that cell's details
	function PostBack(name, param)
	{
		if (document.getElementById("TextboxName").value == name)
			return;
		document.getElementById("TextboxName").value = name;
		document.getElementById("TextboxParam").value = param;
		document.getElementById("Form1").submit();
	}
	function OpenCustomFields()
	{
		window.open("customfields.aspx?field=txtCustomFields", "customfields", "width=500,height=400,resizable=yes");
	}
	window.onload = function()
	{
		var msg = document.getElementById("ErrorMsg").value;
		if (msg != "")
			alert(msg);
		var box = document.getElementById(document.getElementById("TextboxName").value);
		if (box)
			box.focus();
	}
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<p>
			<a href="welcome.aspx">Home</a> | <a href="timerframe.htm">Time entry</a> | <a href="bulktime.aspx">Bulk time</a> |
			<a href="expenseframe.htm">Expenses</a> | <a href="estimate.aspx">Estimates</a> | <a href="report.aspx">Reports</a> |
			<a href="submitframe.htm">Submit time and expenses</a> | <a href="option.aspx">Options</a>
		</p>
		<h2><asp:Image id="bulktimegif" runat="server" AlternateText="Bulk time" /></h2>
		<input type="hidden" id="ErrorMsg" runat="server">
		<input type="hidden" id="TextboxName" runat="server">
		<input type="hidden" id="TextboxParam" runat="server">
		<p>Week from <asp:TextBox id="txtDate" runat="server" Columns="10" /> <asp:Button id="cmdGo" runat="server" Text="Go" /></p>
		<asp:Table id="tbMain" runat="server" Width="100%" CellPadding="2" />
		<asp:Table id="tbFooter" runat="server" Width="100%" CellPadding="2">
			<asp:TableRow>
				<asp:TableCell Width="18%"><asp:DropDownList id="cboProject" runat="server" AutoPostBack="True" /></asp:TableCell>
				<asp:TableCell Width="15%"><asp:DropDownList id="cboTask" runat="server" /></asp:TableCell>
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" HorizontalAlign="Center" />
				<asp:TableCell Width="8%" />
				<asp:TableCell Width="8%" />
			</asp:TableRow>
		</asp:Table>
		<p><asp:Button id="cmdSave" runat="server" Text="Save" /></p>
		<table>
			<tr>
				<td><asp:ImageButton id="cmdGeneral" runat="server" AlternateText="General" /></td>
				<td><asp:ImageButton id="cmdCustomField" runat="server" AlternateText="Custom fields" /></td>
			</tr>
		</table>
		<asp:Panel id="PanelGeneral" runat="server">
			<table>
				<tr><td>Description</td><td><asp:TextBox id="txtDesc" runat="server" Columns="50" /></td></tr>
				<tr><td>Company overtime</td><td><asp:DropDownList id="cboOTRATE" runat="server" /></td></tr>
				<tr><td>Client overtime</td><td><asp:DropDownList id="cboOTCOST" runat="server" /></td></tr>
			</table>
		</asp:Panel>
		<asp:Panel id="PanelCustom" runat="server">
			<asp:Table id="TableCustomFields" runat="server">
				<asp:TableRow><asp:TableHeaderCell>Name</asp:TableHeaderCell><asp:TableHeaderCell>Value</asp:TableHeaderCell></asp:TableRow>
			</asp:Table>
			<input type="hidden" id="txtCustomFields" runat="server">
			<input type="button" id="cmdEditCustomFields" value="Edit custom fields" onclick="OpenCustomFields();">
		</asp:Panel>
		<p><asp:Button id="cmdSaveChanges" runat="server" Text="Save changes" /></p>
	</form>
</body>
</html>
