<%@ Page Language="C#" AutoEventWireup="false" Inherits="Privotia.TrackIT.Web.expenseList" %>
<html>
<head>
	<title>Track-IT Web edition - Expense list</title>
	<script type="text/javascript">
	function EditRow(id)
	{
		if (parent.expenseFrame)
			parent.expenseFrame.location = "expense.aspx?id=" + id;
	}

	function DeleteRows()
	{
		if (typeof __doPostBack == "function")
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
		<p><span id="lblListTitle" runat="server">Expenses of the period</span></p>
		<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" CellPadding="3" BorderWidth="1">
			<HeaderStyle Font-Bold="True" />
			<Columns>
				<asp:TemplateColumn></asp:TemplateColumn>
				<asp:ButtonColumn HeaderText="Date" DataTextField="date" ButtonType="LinkButton" CommandName="Select" />
				<asp:BoundColumn HeaderText="Project" DataField="project" />
				<asp:BoundColumn HeaderText="Category" DataField="category" />
				<asp:BoundColumn HeaderText="Amount" DataField="amount" DataFormatString="{0:0.00}" />
				<asp:BoundColumn HeaderText="Client cost" DataField="clientcost" DataFormatString="{0:0.00}" />
				<asp:BoundColumn HeaderText="Description" DataField="description" />
				<asp:TemplateColumn HeaderText="Delete"></asp:TemplateColumn>
				<asp:BoundColumn DataField="ID" Visible="False" />
				<asp:BoundColumn DataField="SHEET" Visible="False" />
				<asp:BoundColumn DataField="markup" Visible="False" />
				<asp:BoundColumn DataField="fixed" Visible="False" />
				<asp:BoundColumn DataField="edit" Visible="False" />
				<asp:BoundColumn DataField="deletable" Visible="False" />
				<asp:BoundColumn DataField="status" Visible="False" />
			</Columns>
		</asp:DataGrid>
		<p><a href="javascript:DeleteRows()">Delete the ticked expenses</a></p>
	</form>
</body>
</html>
