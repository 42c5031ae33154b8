<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.timer" %>
<html>
<head>
	<title>Track-IT Web edition - Time entry</title>
	<script type="text/javascript">
	// minutes of a time "h:mm" (or "hh:mm"), -1 when it is not one
	function Minutes(strTime)
	{
		var m = /^\s*(\d{1,2}):([0-5]\d)\s*$/.exec(strTime);
		return m ? parseInt(m[1], 10) * 60 + parseInt(m[2], 10) : -1;
	}

	function Time(iMinutes, bPad)
	{
		var h = Math.floor(iMinutes / 60), m = iMinutes % 60;
		return (bPad && h < 10 ? "0" : "") + h + ":" + (m < 10 ? "0" : "") + m;
	}

	// duration = stop - start
	function CalculateTotal()
	{
		var start = Minutes(document.getElementById("txtStart").value);
		var stop = Minutes(document.getElementById("txtStop").value);
		if (start >= 0 && stop >= start)
			document.getElementById("txtDuration").value = Time(stop - start, false);
	}

	// stop = start + duration; with no start the server places the entry
	function CalculateStop()
	{
		var start = Minutes(document.getElementById("txtStart").value);
		var total = Minutes(document.getElementById("txtDuration").value);
		if (start >= 0 && total >= 0 && start + total < 24 * 60)
			document.getElementById("txtStop").value = Time(start + total, true);
	}

	// the next entry starts where this one stops
	function SaveLastTime()
	{
		document.cookie = "LastStopTime=" + escape(document.getElementById("txtStop").value) + "; path=/";
	}

	function ShowCalendar(strField)
	{
		document.getElementById("DateControl").value = strField;
		document.getElementById("hidden_calendar").value = strField;
		window.open("calendar.aspx", "calendar", "width=260,height=260");
	}

	window.onload = function()
	{
		var msg = document.getElementById("ErrorMsg");
		if (msg.value != "") { alert(msg.value); msg.value = ""; }
	};
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<p>
			<a href="welcome.aspx" target="_top">Home</a> |
			<a href="timerframe.htm" target="_top"><asp:Image id="timergif" runat="server" AlternateText="Time entry" /></a> |
			<a href="bulktime.aspx" target="_top">Bulk time</a> |
			<a href="expenseframe.htm" target="_top">Expenses</a> |
			<a href="estimate.aspx" target="_top">Estimates</a> |
			<a href="report.aspx" target="_top">Reports</a> |
			<a href="submitframe.htm" target="_top">Submit time and expenses</a> |
			<a href="option.aspx" target="_top">Options</a>
		</p>
		<input type="hidden" id="ErrorMsg" runat="server">
		<input type="hidden" id="hidden_custom_field" runat="server">
		<input type="hidden" id="hidden_calendar" runat="server">
		<input type="hidden" id="DateControl" runat="server">
		<p>
			<asp:ImageButton id="cmdGeneral" runat="server" AlternateText="General" ImageUrl="images/tabdata.gif" />
			<asp:ImageButton id="cmdCustomField" runat="server" AlternateText="Custom fields" ImageUrl="images/tabcustomfields.gif" />
		</p>
		<asp:Panel id="PanelMain" runat="server">
			<table>
				<tr>
					<td>Date</td>
					<td><asp:TextBox id="txtDate" runat="server" Columns="10" />
						<a href="javascript:ShowCalendar('txtDate')">calendar</a></td>
				</tr>
				<tr>
					<td>Project</td>
					<td><asp:DropDownList id="cboProject" runat="server" AutoPostBack="True" /></td>
					<td>Company overtime</td>
					<td><asp:DropDownList id="cboComCO" runat="server" /></td>
				</tr>
				<tr>
					<td>Task</td>
					<td><asp:DropDownList id="cboTask" runat="server" AutoPostBack="True" /></td>
					<td><asp:CheckBox id="ckbCTC" runat="server" Text="Bill to client" AutoPostBack="True" Checked="True" /></td>
					<td><asp:DropDownList id="cboCliCO" runat="server" /></td>
				</tr>
				<tr>
					<td>Start (h:mm)</td>
					<td><asp:TextBox id="txtStart" runat="server" Columns="5" /></td>
				</tr>
				<tr>
					<td>Stop (h:mm)</td>
					<td><asp:TextBox id="txtStop" runat="server" Columns="5" /></td>
				</tr>
				<tr>
					<td>Duration (h:mm)</td>
					<td><asp:TextBox id="txtDuration" runat="server" Columns="5" /></td>
				</tr>
				<tr>
					<td>Description</td>
					<td colspan="3"><asp:TextBox id="txtDescription" runat="server" Columns="50" /></td>
				</tr>
			</table>
		</asp:Panel>
		<asp:Panel id="PanelCustomFields" runat="server">
			<asp:Table id="TableCustomFields" runat="server">
				<asp:TableRow>
					<asp:TableHeaderCell Text="Name" />
					<asp:TableHeaderCell Text="Value" />
				</asp:TableRow>
			</asp:Table>
		</asp:Panel>
		<asp:Button id="cmdSave" runat="server" Text="Save" />
	</form>
</body>
</html>
