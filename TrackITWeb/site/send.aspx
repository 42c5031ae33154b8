<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.send" %>
<html>
<head>
	<title>Track-IT Web edition - Submit time and expenses</title>
	<script type="text/javascript">
	function ShowCalendar(strField)
	{
		document.getElementById("DateControl").value = strField;
		document.getElementById("hidden_calendar").value = strField;
		window.open("calendar.aspx", "calendar", "width=260,height=260");
	}

	// show the time and expenses of the ranges in the frames below
	function freshframes()
	{
		parent.timesheetFrame.location = "timerlist.aspx?from=" + encodeURIComponent(document.getElementById("txtTFrom").value)
			+ "&to=" + encodeURIComponent(document.getElementById("txtTTo").value);
		parent.expensesheetFrame.location = "expenseList.aspx?from=" + encodeURIComponent(document.getElementById("txtEFrom").value)
			+ "&to=" + encodeURIComponent(document.getElementById("txtETo").value);
	}

	window.onload = function()
	{
		var msg = document.getElementById("ErrorMsg");
		if (msg.value != "") { alert(msg.value); msg.value = ""; }
		var exceed = document.getElementById("hidden_if_exceed");
		if (exceed.value != "" && confirm("The accrued time passes the maximum of its accrual rule. Submit the timesheet anyway?"))
			__doPostBack("hidden_if_exceed", "");
	};
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<p>
			<a href="welcome.aspx" target="_top">Home</a> | <a href="timerframe.htm" target="_top">Time entry</a> | <a href="bulktime.aspx" target="_top">Bulk time</a> |
			<a href="expenseframe.htm" target="_top">Expenses</a> | <a href="estimate.aspx" target="_top">Estimates</a> | <a href="report.aspx" target="_top">Reports</a> |
			<a href="submitframe.htm" target="_top">Submit time and expenses</a> | <a href="option.aspx" target="_top">Options</a>
		</p>
		<h2><asp:Image id="submitgif" runat="server" AlternateText="Submit time and expenses" /></h2>
		<input type="hidden" id="ErrorMsg" runat="server">
		<input type="hidden" id="hidden_calendar" runat="server">
		<input type="hidden" id="DateControl" runat="server">
		<input type="hidden" id="hidden_if_exceed" runat="server">
		<table>
			<tr>
				<td><asp:CheckBox id="ckbT" runat="server" Text="Timesheet" Checked="True" AutoPostBack="True" /></td>
				<td>Title <asp:TextBox id="txtTimesheetTitle" runat="server" MaxLength="100" /></td>
				<td>From <asp:TextBox id="txtTFrom" runat="server" Columns="10" /> <a href="javascript:ShowCalendar('txtTFrom')">Calendar</a></td>
				<td>To <asp:TextBox id="txtTTo" runat="server" Columns="10" /> <a href="javascript:ShowCalendar('txtTTo')">Calendar</a></td>
				<td><asp:CheckBox id="ckbTAuto" runat="server" Text="Move the range on automatically" /></td>
			</tr>
			<tr>
				<td><asp:CheckBox id="ckbE" runat="server" Text="Expenses" Checked="True" AutoPostBack="True" /></td>
				<td>Title <asp:TextBox id="txtExpenseTitle" runat="server" MaxLength="100" /></td>
				<td>From <asp:TextBox id="txtEFrom" runat="server" Columns="10" /> <a href="javascript:ShowCalendar('txtEFrom')">Calendar</a></td>
				<td>To <asp:TextBox id="txtETo" runat="server" Columns="10" /> <a href="javascript:ShowCalendar('txtETo')">Calendar</a></td>
				<td><asp:CheckBox id="ckbEAuto" runat="server" Text="Move the range on automatically" /></td>
			</tr>
			<tr>
				<td></td>
				<td colspan="4"><asp:Button id="cmdGo" runat="server" Text="Show the ranges" /> <asp:Button id="cmdSend" runat="server" Text="Submit" /></td>
			</tr>
		</table>
	</form>
</body>
</html>
