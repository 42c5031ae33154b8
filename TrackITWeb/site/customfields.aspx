<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.customfields" %>
<html>
<head>
	<title>Track-IT Web edition - Custom fields</title>
	<script type="text/javascript">
	// the opener's field that holds the list ("name\nvalue\n" ...)
	function OpenerField()
	{
		var m = /[?&]field=([^&]*)/.exec(window.location.search);
		return window.opener.document.getElementById(m ? decodeURIComponent(m[1]) : "txtCustomFields");
	}
	// first load: take the opener's list and post it, so that the page lists its pairs
	window.onload = function()
	{
		if (document.getElementById("flag").value == "" && window.opener)
		{
			document.getElementById("flag").value = "1";
			document.getElementById("FieldValue").value = OpenerField().value;
			document.getElementById("Form1").submit();
		}
	}
	// write the pairs (name not empty) back to the opener's field
	function SaveData()
	{
		var rows = document.getElementById("Table1").rows;
		var s = "";
		for (var i = 0; i < rows.length; i++)
		{
			var inputs = rows[i].getElementsByTagName("input");
			if (inputs.length == 2 && inputs[0].value.replace(/\s+/g, "") != "")
				s += inputs[0].value + "\n" + inputs[1].value + "\n";
		}
		OpenerField().value = s;
	}
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<h3>Custom fields</h3>
		<input type="hidden" id="FieldValue" runat="server">
		<input type="hidden" id="flag" runat="server">
		<asp:Table id="Table1" runat="server">
			<asp:TableRow><asp:TableHeaderCell>Name</asp:TableHeaderCell><asp:TableHeaderCell>Value</asp:TableHeaderCell></asp:TableRow>
		</asp:Table>
		<asp:Button id="cmdSave" runat="server" Text="Save" />
		<asp:Button id="cmdClose" runat="server" Text="Close" />
	</form>
</body>
</html>
