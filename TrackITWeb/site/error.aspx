<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.error" %>
<html>
<head><title>Track-IT Web edition - Error</title></head>
<body>
	<form id="Form1" method="post" runat="server">
		<h2>Track-IT Web edition</h2>
		<pre><asp:Label id="Label1" runat="server" ForeColor="Red" /></pre>
		<a href="login.aspx">Back to the login page</a>
	</form>
</body>
</html>
