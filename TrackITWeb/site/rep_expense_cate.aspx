<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.rep_expense_cate" %>
<html>
<head>
	<title>Track-IT Web edition - Report</title>
	<style type="text/css">
	.RowWhite { background-color: #ffffff; }
	.RowColor { background-color: #e8eef8; }
	</style>
	<script type="text/javascript">
	// opened as rep_expense_cate.aspx?from=M/d/yyyy&to=M/d/yyyy: post that range so that the page builds the report
	window.onload = function()
	{
		var from = document.getElementById("DateFrom"), to = document.getElementById("DateTo");
		if (from.value != "" && to.value != "") return;
		var args = location.search.substring(1).split("&");
		for (var i = 0; i < args.length; i++)
		{
			var pair = args[i].split("=");
			if (pair[0] == "from") from.value = decodeURIComponent(pair[1]);
			if (pair[0] == "to") to.value = decodeURIComponent(pair[1]);
		}
		if (from.value != "" && to.value != "") document.forms[0].submit();
	};
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<input type="hidden" id="DateFrom" runat="server">
		<input type="hidden" id="DateTo" runat="server">
		<h3><asp:Label id="Header" runat="server" /></h3>
		<p><asp:Label id="Title_DateRange" runat="server" /></p>
		<asp:Table id="TableReport" runat="server" Width="100%" CellSpacing="0" CellPadding="3" />
	</form>
</body>
</html>
