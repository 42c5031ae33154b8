<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.report" %>
<html>
<head>
	<title>Track-IT Web edition - Reports</title>
	<script type="text/javascript">
	function ShowCalendar(strField)
	{
		document.getElementById("DateControl").value = strField;
		document.getElementById("hidden_calendar").value = strField;
		window.open("calendar.aspx", "calendar", "width=260,height=260");
	}

	// checks the range and opens the chosen report for it; the postback then saves the range
	function ValidateIt()
	{
		var strFrom = document.getElementById("txtFrom").value, strTo = document.getElementById("txtTo").value;
		var dtFrom = new Date(strFrom), dtTo = new Date(strTo), dtToday = new Date();
		dtToday.setHours(0, 0, 0, 0);
		if (isNaN(dtFrom.getTime()) || isNaN(dtTo.getTime())) { alert("Please enter the dates as M/d/yyyy!"); return false; }
		if (dtFrom > dtTo) { alert("To date must later than from date!"); return false; }
		if (dtFrom > dtToday) { alert(" Your from date is previous to current date!"); return false; }
		var radios = document.getElementsByName("RadioButtonList1"), strPage = "";
		for (var i = 0; i < radios.length; i++)
			if (radios[i].checked) strPage = radios[i].value;
		if (strPage == "") { alert("Please choose a report!"); return false; }
		window.open(strPage + "?from=" + encodeURIComponent(strFrom) + "&to=" + encodeURIComponent(strTo), "report",
			"width=800,height=600,scrollbars=yes,resizable=yes");
		return true;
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
			<a href="welcome.aspx">Home</a> |
			<a href="timerframe.htm">Time entry</a> |
			<a href="bulktime.aspx">Bulk time</a> |
			<a href="expenseframe.htm">Expenses</a> |
			<a href="estimate.aspx">Estimates</a> |
			<a href="report.aspx"><asp:Image id="reportgif" runat="server" AlternateText="Reports" /></a> |
			<a href="submitframe.htm">Submit time and expenses</a> |
			<a href="option.aspx">Options</a>
		</p>
		<input type="hidden" id="ErrorMsg" runat="server">
		<input type="hidden" id="hidden_calendar" runat="server">
		<input type="hidden" id="DateControl" runat="server">
		<h2>Reports</h2>
		<table>
			<tr>
				<td>From</td>
				<td><asp:TextBox id="txtFrom" runat="server" Columns="10" />
					<a href="javascript:ShowCalendar('txtFrom')">calendar</a></td>
			</tr>
			<tr>
				<td>To</td>
				<td><asp:TextBox id="txtTo" runat="server" Columns="10" />
					<a href="javascript:ShowCalendar('txtTo')">calendar</a></td>
			</tr>
			<tr>
				<td></td>
				<td><asp:CheckBox id="ckbAuto" runat="server" Text="Auto (the range moves on with today)" /></td>
			</tr>
			<tr>
				<td valign="top">Report</td>
				<td>
					<asp:RadioButtonList id="RadioButtonList1" runat="server">
						<asp:ListItem Value="rep_time.aspx" Selected="True">Timesheet</asp:ListItem>
						<asp:ListItem Value="rep_time_protas.aspx">Total hours by </asp:ListItem>
						<asp:ListItem Value="rep_time_tas.aspx">Total hours by </asp:ListItem>
						<asp:ListItem Value="rep_expense.aspx"> list</asp:ListItem>
						<asp:ListItem Value="rep_expense_pro.aspx"> totals by project and category</asp:ListItem>
						<asp:ListItem Value="rep_expense_cate.aspx"> totals by category</asp:ListItem>
						<asp:ListItem Value="rep_accrue.aspx">Accrual results</asp:ListItem>
					</asp:RadioButtonList>
				</td>
			</tr>
			<tr>
				<td></td>
				<td><asp:Button id="cmdPreview" runat="server" Text="Preview" /></td>
			</tr>
		</table>
	</form>
</body>
</html>
