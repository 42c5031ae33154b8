<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.option" %>
<html>
<head>
	<title>Track-IT Web edition - Options</title>
	<script type="text/javascript">
	function ShowCalendar(strField)
	{
		document.getElementById("DateControl").value = strField;
		document.getElementById("hidden_calendar").value = strField;
		window.open("calendar.aspx", "calendar", "width=260,height=260");
	}

	// the checks of the code-behind's ValidateAll: four dates, day start as HH:mm, the same password twice
	function Validate()
	{
		var ok = true, dates = ["txtTDFrom", "txtTDTo", "txtEDFrom", "txtEDTo"];
		for (var i = 0; i < dates.length; i++)
			if (isNaN(new Date(document.getElementById(dates[i]).value).getTime())) ok = false;
		if (!/^([01]?[0-9]|2[0-3]):[0-5][0-9]$/.test(document.getElementById("txtDayStart").value)) ok = false;
		if (document.getElementById("txtPWD").value != document.getElementById("txtPWDConfirm").value) ok = false;
		if (!ok) alert(" Data Input Error, \n Please check! ");
		return ok;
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
			<a href="report.aspx">Reports</a> |
			<a href="submitframe.htm">Submit time and expenses</a> |
			<a href="option.aspx"><asp:Image id="optiongif" runat="server" AlternateText="Options" /></a>
		</p>
		<input type="hidden" id="ErrorMsg" runat="server">
		<input type="hidden" id="hidden_calendar" runat="server">
		<input type="hidden" id="DateControl" runat="server">
		<h2>Options</h2>
		<table>
			<tr>
				<td>Time entries from</td>
				<td><asp:TextBox id="txtTDFrom" runat="server" Columns="10" />
					<a href="javascript:ShowCalendar('txtTDFrom')">calendar</a>
					to <asp:TextBox id="txtTDTo" runat="server" Columns="10" />
					<a href="javascript:ShowCalendar('txtTDTo')">calendar</a>
					<asp:CheckBox id="cbxT" runat="server" Text="Auto" /></td>
			</tr>
			<tr>
				<td>Expenses from</td>
				<td><asp:TextBox id="txtEDFrom" runat="server" Columns="10" />
					<a href="javascript:ShowCalendar('txtEDFrom')">calendar</a>
					to <asp:TextBox id="txtEDTo" runat="server" Columns="10" />
					<a href="javascript:ShowCalendar('txtEDTo')">calendar</a>
					<asp:CheckBox id="cbxE" runat="server" Text="Auto" /></td>
			</tr>
			<tr>
				<td>Day starts at (HH:mm)</td>
				<td><asp:TextBox id="txtDayStart" runat="server" Columns="5" /></td>
			</tr>
			<tr>
				<td>Default view</td>
				<td>
					<asp:DropDownList id="cboDEFView" runat="server">
						<asp:ListItem Value="T">Timer</asp:ListItem>
						<asp:ListItem Value="M">Timesheet</asp:ListItem>
						<asp:ListItem Value="B">Bulk time</asp:ListItem>
						<asp:ListItem Value="X">Expense</asp:ListItem>
						<asp:ListItem Value="E">Estimate</asp:ListItem>
						<asp:ListItem Value="W">Welcome</asp:ListItem>
					</asp:DropDownList>
				</td>
			</tr>
			<tr>
				<td></td>
				<td><asp:CheckBox id="ckbDetailed" runat="server" Text="Detailed time view (start, stop and overtime)" /></td>
			</tr>
			<tr>
				<td>Password</td>
				<td><asp:TextBox id="txtPWD" runat="server" TextMode="Password" /></td>
			</tr>
			<tr>
				<td>Confirm password</td>
				<td><asp:TextBox id="txtPWDConfirm" runat="server" TextMode="Password" /></td>
			</tr>
			<tr>
				<td></td>
				<td><asp:Button id="cmdSave" runat="server" Text="Save" /></td>
			</tr>
		</table>
	</form>
</body>
</html>
