<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.calendar" %>
<html>
<head>
	<title>Calendar</title>
	<script type="text/javascript">
	// the date of the opener's field (its id is in the opener's DateControl) is the selected one
	window.onload = function()
	{
		var date = document.getElementById("CalendarDate");
		var field = window.opener ? window.opener.document.getElementById("DateControl") : null;
		if (date.value == "" && field != null && field.value != "")
			date.value = window.opener.document.getElementById(field.value).value;
	};
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<input type="hidden" id="CalendarDate" runat="server">
		<input type="hidden" id="flag" runat="server">
		<input type="hidden" id="DateControl" runat="server">
		<asp:Calendar id="Calendar1" runat="server" />
	</form>
</body>
</html>
