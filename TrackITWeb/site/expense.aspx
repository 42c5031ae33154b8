<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.expense" %>
<html>
<head>
	<title>Track-IT Web edition - Expense</title>
	<script type="text/javascript">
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
			<a href="welcome.aspx" target="_top">Home</a> | <a href="timerframe.htm" target="_top">Time entry</a> | <a href="bulktime.aspx" target="_top">Bulk time</a> |
			<a href="expenseframe.htm" target="_top">Expenses</a> | <a href="estimate.aspx" target="_top">Estimates</a> | <a href="report.aspx" target="_top">Reports</a> |
			<a href="submitframe.htm" target="_top">Submit time and expenses</a> | <a href="option.aspx" target="_top">Options</a>
		</p>
		<h2>Expense</h2>
		<input type="hidden" id="ErrorMsg" runat="server">
		<input type="hidden" id="hidden_calendar" runat="server">
		<input type="hidden" id="DateControl" runat="server">
		<table>
			<tr>
				<td>Project</td><td><asp:DropDownList id="cboProject" runat="server" /></td>
				<td>Category</td><td><asp:DropDownList id="cboCategory" runat="server" /></td>
			</tr>
			<tr>
				<td>Date</td><td><asp:TextBox id="txtDate" runat="server" Columns="10" /> <a href="javascript:ShowCalendar('txtDate')">Calendar</a></td>
				<td>Amount</td><td><asp:TextBox id="txtAmount" runat="server" Columns="10" /></td>
			</tr>
			<tr>
				<td>Purchase order</td><td><asp:TextBox id="txtPurOrd" runat="server" MaxLength="50" /></td>
				<td>Markup</td><td><asp:TextBox id="txtMarkup" runat="server" Columns="10" /></td>
			</tr>
			<tr>
				<td>Invoice number</td><td><asp:TextBox id="txtInvNum" runat="server" MaxLength="50" /></td>
				<td>Fixed</td><td><asp:TextBox id="txtFixed" runat="server" Columns="10" /></td>
			</tr>
			<tr>
				<td></td><td><asp:CheckBox id="ckbReqRei" runat="server" Text="Reimbursable" /> <asp:CheckBox id="ckbBillable" runat="server" Text="Billable" /></td>
				<td>Tax 1</td><td><asp:TextBox id="txtTax1" runat="server" Columns="10" /></td>
			</tr>
			<tr>
				<td></td><td></td>
				<td>Tax 2</td><td><asp:TextBox id="txtTax2" runat="server" Columns="10" /></td>
			</tr>
			<tr>
				<td>Description</td><td colspan="3"><asp:TextBox id="txtDescription" runat="server" Columns="60" MaxLength="255" /></td>
			</tr>
			<tr>
				<td></td><td colspan="3"><asp:Button id="cmdSave" runat="server" Text="Save" /></td>
			</tr>
		</table>
	</form>
</body>
</html>
