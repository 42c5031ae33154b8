/*
 * Exercises expense entry and the expense list as one employee over a single week, through the
 * running site and direct SQL on TEMPACTEXP. Dispose runs after each test and deletes that
 * employee's expenses of the week, so every test starts from the sample data alone. Value and Row
 * pull an input's value and a list row out of the returned HTML. AddExpense inserts an expense
 * directly, so the list and edit pages can be tested without the entry form.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// The expense entry page and expenseList.aspx, for John (1), on November 23-29, 2026.
	public class ExpenseTests : IDisposable
	{
		/// <summary>
		/// List address for the test week; the page takes its period from the from and to values.
		/// </summary>
		const string Week = "expenseList.aspx?from=11/23/2026&to=11/29/2026";

		public void Dispose()
		{
			SiteClient.Execute("DELETE FROM TEMPACTEXP WHERE EMPLOYEE=1 AND [DATE]>='20261123' AND [DATE]<='20261129'");
		}

		public static string Value(string strHtml, string strId)
		{
			Match m = Regex.Match(strHtml, "<input[^>]*id=\"" + strId + "\"[^>]*>");
			// Null when the page has no such input, which the review case turns into an empty
			// string.
			return m.Success ? SiteClient.Attribute(m.Value, "value") : null;
		}

		// the table row of the list that holds the text
		public static string Row(string strHtml, string strText)
		{
			// Non-greedy with Singleline, so each match stops at its own row end even across line
			// breaks. The first row containing the text wins.
			foreach (Match m in Regex.Matches(strHtml, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline))
				if (m.Value.Contains(strText)) return m.Value;
			return null;
		}

		public static Guid AddExpense(int iEmployee, string strDate, double dAmount, string strDesc)
		{
			Guid id = Guid.NewGuid();
			// The inserted row has category 2, which the edit test expects to find selected, and a
			// markup of 1, so its client cost equals the amount.
			SiteClient.Execute("INSERT INTO TEMPACTEXP VALUES ('" + id + "','" + Guid.Empty + "',1," + iEmployee + ",2,'" + strDate +
				"','PO','INV'," + dAmount + ",1,0,0,0,'" + strDesc + "','T','T')");
			return id;
		}

		[Fact]
		public void EntryPageRecordsExpensesThatTheListShowsWithTheirClientCost()
		{
			SiteClient client = new SiteClient(1);
			client.Get("expense.aspx");
			// The list's client cost of 115 matches 100 × 1.1 + 5; the taxes of 2 and 3 are stored
			// but not part of that figure.
			client.Post("cboProject", "2", "cboCategory", "1", "txtDate", "11/23/2026", "txtAmount", "100", "txtMarkup", "1.1",
				"txtFixed", "5", "txtTax1", "2", "txtTax2", "3", "txtDescription", "exp full", "ckbReqRei", "on", "cmdSave", "Save");
			Assert.Contains("parent.expenseList.location='expenseList.aspx'", client.Html);
			client.Get("expense.aspx");
			// Empty optional boxes pass ValidateAll, and with no markup or fixed amount the client
			// cost equals the amount of 40.
			client.Post("txtDate", "11/23/2026", "txtAmount", "40", "txtDescription", "exp amount only", "cmdSave", "Save");

			client.Get(Week);
			string strFull = Row(client.Html, "exp full"), strOnly = Row(client.Html, "exp amount only");
			Assert.Contains("Mobile App", strFull);
			Assert.Contains("Travel", strFull);
			Assert.Contains("<td>100.00</td><td>115.00</td>", strFull);
			Assert.Contains("<td>40.00</td><td>40.00</td>", strOnly);
			Assert.Equal("T", SiteClient.Scalar("SELECT REQREI FROM TEMPACTEXP WHERE [DESC]='exp full'"));
			Assert.Equal(2.0, SiteClient.Scalar("SELECT TAX1 FROM TEMPACTEXP WHERE [DESC]='exp full'"));
		}

		[Fact]
		public void EditingAnExpenseChangesIt()
		{
			Guid id = AddExpense(1, "20261124", 12.5, "exp to edit");
			SiteClient client = new SiteClient(1);
			client.Get(Week);
			// The edit link carries the expense id between HTML-encoded quotes.
			Assert.Contains("EditRow(&#39;" + id + "&#39;)", Row(client.Html, "exp to edit"));

			client.Get("expense.aspx?id=" + id);
			Assert.Equal("12.5", Value(client.Html, "txtAmount"));
			Assert.Equal("11/24/2026", Value(client.Html, "txtDate"));
			// ArrangeEdit selects the stored category in the list.
			Assert.Matches("<option selected=\"selected\" value=\"2\">Meals</option>", client.Html);
			// The page's address still carries the id, so this save takes the update branch, not
			// the add branch.
			client.Post("txtAmount", "60", "txtDescription", "exp edited", "cmdSave", "Save");

			Assert.Equal(60.0, SiteClient.Scalar("SELECT AMOUNT FROM TEMPACTEXP WHERE ID='" + id + "'"));
			Assert.Equal("exp edited", SiteClient.Scalar("SELECT [DESC] FROM TEMPACTEXP WHERE ID='" + id + "'"));
			Assert.Equal(2, SiteClient.Scalar("SELECT [GROUP] FROM TEMPACTEXP WHERE ID='" + id + "'"));

			// one on a sheet under review is not given to the form
			Guid guidSheet = Guid.NewGuid();
			SiteClient.Execute("INSERT INTO SHEET VALUES ('" + guidSheet + "', 1, 3, 'U', 'Expense test sheet', '')");
			SiteClient.Execute("UPDATE TEMPACTEXP SET SHEET='" + guidSheet + "' WHERE ID='" + id + "'");
			try
			{
				client.Get("expense.aspx?id=" + id);
				// An expense on a sheet under review is not returned by the edit query, so the
				// amount box stays empty.
				Assert.Equal("", Value(client.Html, "txtAmount") ?? "");
			}
			finally
			{
				SiteClient.Execute("DELETE FROM SHEET WHERE ID='" + guidSheet + "'");
			}
		}

		[Fact]
		public void AmountOrMarkupThatIsNotANumberIsRefused()
		{
			SiteClient client = new SiteClient(1);
			client.Get("expense.aspx");
			client.Post("txtDate", "11/25/2026", "txtAmount", "ten", "txtDescription", "exp refused", "cmdSave", "Save");
			// A bad amount and a bad markup give the same message.
			Assert.Equal(" Input data format error!", Value(client.Html, "ErrorMsg"));
			client.Post("txtAmount", "10", "txtMarkup", "x", "cmdSave", "Save");
			Assert.Equal(" Input data format error!", Value(client.Html, "ErrorMsg"));
			// Neither refused post stored an expense.
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPACTEXP WHERE [DESC]='exp refused'"));
		}

		[Fact]
		public void TickedExpenseIsDeleted()
		{
			AddExpense(1, "20261126", 7, "exp keep");
			Guid idGone = AddExpense(1, "20261126", 8, "exp delete");
			SiteClient client = new SiteClient(1);
			client.Get(Week);
			string strName = SiteClient.Attribute(Regex.Match(Row(client.Html, "exp delete"), "<input[^>]*type=\"checkbox\"[^>]*>").Value, "name");
			// The delete runs as a postback with event target delete and the row's checkbox
			// ticked.
			client.Post(strName, "on", "__EVENTTARGET", "delete");

			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPACTEXP WHERE ID='" + idGone + "'"));
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPACTEXP WHERE [DESC]='exp keep'"));
		}

		[Fact]
		public void ApprovedExpenseShowsWithItsIconAndCannotBeEditedOrDeleted()
		{
			// a pending expense and the approved sample expense of December 7 (read only) in one period
			AddExpense(1, "20261127", 9, "exp pending");
			SiteClient client = new SiteClient(1);
			client.Get("expenseList.aspx?from=11/23/2026&to=12/7/2026");
			Assert.Contains("EditRow", Row(client.Html, "exp pending"));
			// The approved sample expense is found by its amount. It carries the approved icon but
			// no edit link and no checkbox.
			string strRow = Row(client.Html, "120.50");
			Assert.Contains("approved.gif", strRow);
			Assert.DoesNotContain("EditRow", strRow);
			Assert.DoesNotContain("checkbox", strRow);
		}
	}
}
