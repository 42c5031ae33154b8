<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.Login" %>
<html>
<head>
	<title>Track-IT Web edition - Login</title>
	<script type="text/javascript">
	function ClearCookies()
	{
		var names = ["DBINDEX", "UserID", "TWSESSION"];
		for (var i = 0; i < names.length; i++)
			document.cookie = names[i] + "=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/";
	}
	</script>
</head>
<body>
	<form id="Form1" method="post" runat="server">
		<h2>Track-IT Web edition</h2>
		<table id="Table1" runat="server">
			<tr><td>Company</td><td><asp:DropDownList id="cboDatabase" runat="server" /></td></tr>
			<tr><td>User ID</td><td><asp:TextBox id="txtUID" runat="server" /></td></tr>
			<tr><td>Password</td><td><asp:TextBox id="txtPWD" runat="server" TextMode="Password" /></td></tr>
			<tr><td></td><td><asp:ImageButton id="cmdLogin" runat="server" AlternateText="Log in" ImageUrl="images/login.gif" /></td></tr>
		</table>
		<asp:Label id="lblError" runat="server" ForeColor="Red" Visible="False" />
	</form>
</body>
</html>
