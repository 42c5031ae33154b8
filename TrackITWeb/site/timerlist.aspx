<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.timerlist" %>
<html>
<head>
	<title>Track-IT Web edition - Time entries</title>
	<script type="text/javascript">
	function DeleteCookie(name)
	{
		document.cookie = name + "=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/";
	}

	// posts back with __EVENTTARGET "delete": the ticked entries are deleted
	function DeleteEntries()
	{
		if (typeof(__doPostBack) == "function" && confirm("Delete the ticked entries?"))
			__doPostBack("delete", "");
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
		<input type="hidden" id="ErrorMsg" runat="server">
		<asp:Label id="lblListTitle" runat="server" />
		<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" Width="100%" CellPadding="2">
			<Columns>
				<asp:BoundColumn DataField="edit" />
				<asp:ButtonColumn DataTextField="date" HeaderText="Date" CommandName="Select" ButtonType="LinkButton" />
				<asp:BoundColumn DataField="project" HeaderText="Project" />
				<asp:BoundColumn DataField="task" HeaderText="Task" />
				<asp:BoundColumn DataField="start" HeaderText="Start" />
				<asp:BoundColumn DataField="stop" HeaderText="Stop" />
				<asp:BoundColumn DataField="wage" HeaderText="Company overtime rate" />
				<asp:BoundColumn DataField="cost" HeaderText="Client overtime rate" />
				<asp:BoundColumn DataField="duration" HeaderText="Hours" DataFormatString="{0:F2}" />
				<asp:BoundColumn DataField="description" HeaderText="Description" />
				<asp:TemplateColumn HeaderText="Delete" />
				<asp:BoundColumn DataField="ID" Visible="False" />
				<asp:BoundColumn DataField="SHEET" Visible="False" />
				<asp:BoundColumn DataField="deletable" Visible="False" />
				<asp:BoundColumn DataField="status" Visible="False" />
			</Columns>
		</asp:DataGrid>
		<p><a href="javascript:DeleteEntries()">Delete ticked entries</a></p>
	</form>
</body>
</html>
