<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.welcome" %>
<html>
<head><title>Track-IT Web edition</title></head>
<body>
	<form id="Form1" method="post" runat="server">
		<h2>Track-IT Web edition</h2>
		<p>Welcome. Choose what to do:</p>
		<ul>
			<li><a href="timerframe.htm">Time entry</a></li>
			<li><a href="bulktime.aspx">Bulk time</a></li>
			<li><a href="expenseframe.htm">Expenses</a></li>
			<li><a href="estimate.aspx">Estimates</a></li>
			<li><a href="report.aspx">Reports</a></li>
			<li><a href="submitframe.htm">Submit time and expenses</a></li>
			<li><a href="option.aspx">Options</a></li>
		</ul>
		<asp:ImageButton id="cmdLogOff" runat="server" AlternateText="Log off" ImageUrl="images/logoff.gif" />
	</form>
</body>
</html>
