<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.estimate" %>
<html>
<head>
	<title>Track-IT Web edition - Estimates</title>
	<script type="text/javascript">
	// each percentage a number from 0 to 100
	function ValidateAll()
	{
		var inputs = document.getElementsByTagName("input");
		for (var i = 0; i < inputs.length; i++)
		{
			if (!/percentage$/.test(inputs[i].name))
				continue;
			var s = inputs[i].value.replace(/^\s+|\s+$/g, "");
			if (!/^\d+(\.\d*)?$|^\.\d+$/.test(s) || parseFloat(s) > 100)
			{
				alert("Percent complete must be a number from 0 to 100.");
				inputs[i].focus();
				return false;
			}
		}
		return true;
	}
	window.onload = function()
	{
		var msg = document.getElementById("ErrorMsg").value;
		if (msg != "")
			alert(msg);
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
		<h2><asp:Image id="estimategif" runat="server" AlternateText="Estimates" /></h2>
		<input type="hidden" id="ErrorMsg" runat="server">
		<p><asp:DropDownList id="cboProject" runat="server" AutoPostBack="True" /></p>
		<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" CellPadding="3" Width="100%">
			<HeaderStyle BackColor="#435E99" ForeColor="White" />
			<Columns>
				<asp:BoundColumn DataField="PRONAME" HeaderText="Project" />
				<asp:BoundColumn DataField="TASNAME" HeaderText="Task" />
				<asp:BoundColumn DataField="ACTHOURS" HeaderText="Actual hours" />
				<asp:BoundColumn DataField="HOURS" HeaderText="Budget hours" />
				<asp:BoundColumn HeaderText="% complete" />
				<asp:BoundColumn DataField="ETC" Visible="False" />
				<asp:BoundColumn DataField="HOURS" Visible="False" />
				<asp:BoundColumn DataField="ASSID" Visible="False" />
				<asp:BoundColumn DataField="PROID" Visible="False" />
				<asp:BoundColumn DataField="TASID" Visible="False" />
			</Columns>
		</asp:DataGrid>
		<p><asp:Button id="cmdSave" runat="server" Text="Save" /></p>
	</form>
</body>
</html>
