/*
 * Checks the estimate page through the running site. The page lists each assigned task with its
 * actual hours, filters by project, and turns a percentage complete into a new estimate to
 * complete. The test adds one entry of its own so the listed hours are known. It restores the
 * assignment and removes its entries in finally, so a failed assertion still leaves the next run
 * the same start.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// estimate.aspx through the running site, on Mary's assignment 5 (Website Redesign / Development,
	// 60 h, ETC 0), put back at the end; her own entry in the week of November 16-22, 2026.
	public class EstimateTests
	{
		// the posted name of the percentage box of the grid row of the task
		static string PercentageOf(SiteClient client, string strTask)
		{
			// Finds the table row that has a cell whose text is exactly the task name, without
			// crossing a row end, and returns the name of that row's first input. The grid
			// generates the posted name, so it is read back from the HTML.
			Match row = Regex.Match(client.Html, "<tr[^>]*>(?:(?!</tr>).)*>" + strTask + "</td>(?:(?!</tr>).)*</tr>", RegexOptions.Singleline);
			return SiteClient.Attribute(Regex.Match(row.Value, "<input[^>]*>").Value, "name");
		}

		static string ErrorMsg(SiteClient client)
		{
			return SiteClient.Attribute(Regex.Match(client.Html, "<input[^>]*id=\"ErrorMsg\"[^>]*>").Value, "value");
		}

		[Fact]
		public void ListsActualHoursFiltersByProjectAndSavesPercentComplete()
		{
			SiteClient.Execute("DELETE FROM TEMPTRANS WHERE EMPLOYEE = 2 AND [DATE] BETWEEN '20261116' AND '20261122'");
			SiteClient.Execute("INSERT INTO TEMPTRANS (ID, SHEET, PROJECT, TASK, EMPLOYEE, [DATE], START, STOP, TOTAL, OTCOSTID, OTRATEID, [DESC]) VALUES ('"
				+ Guid.NewGuid() + "', '" + Guid.Empty + "', 2, 3, 2, '20261120', '0800', '1030', 2.5, 0, 0, 'estimate test')");
			try
			{
				SiteClient client = new SiteClient(2);
				client.Get("estimate.aspx");
				// Actual hours are the sum of pending entries in TEMPTRANS and posted ones in
				// TRANS; ISNULL gives 0 when nothing is posted.
				double dActual = (double)SiteClient.Scalar("SELECT SUM(TOTAL) FROM TEMPTRANS WHERE EMPLOYEE = 2 AND PROJECT = 2 AND TASK = 3")
					+ Convert.ToDouble(SiteClient.Scalar("SELECT ISNULL(SUM(TOTAL), 0) FROM TRANS WHERE EMPLOYEE = 2 AND PROJECT = 2 AND TASK = 3"));
				Assert.Matches(">Testing</td><td>" + Regex.Escape(dActual.ToString()) + "</td><td>30</td>", client.Html);
				Assert.Contains(">Development</td>", client.Html);
				Assert.Contains("All  Projects", client.Html);

				client.Post("__EVENTTARGET", "cboProject", "cboProject", "1");
				Assert.DoesNotContain(">Testing</td>", client.Html);
				Assert.Contains(">Development</td>", client.Html);

				client.Post(PercentageOf(client, "Development"), "50", "cmdSave", "Save");
				// 50 percent complete of the 60 planned hours leaves an estimate to complete of 60
				// × (1 − 0.5) = 30.
				Assert.Equal(30.0, (double)SiteClient.Scalar("SELECT ETC FROM ASSIGN WHERE ID = 5"));
				Assert.Equal("50.00", SiteClient.FormFields(client.Html)[PercentageOf(client, "Development")]);
			}
			finally
			{
				SiteClient.Execute("UPDATE ASSIGN SET ETC = 0 WHERE ID = 5");
				SiteClient.Execute("DELETE FROM TEMPTRANS WHERE EMPLOYEE = 2 AND [DATE] BETWEEN '20261116' AND '20261122'");
			}
		}

		[Fact]
		public void PercentageThatIsNotANumberIsRefused()
		{
			SiteClient client = new SiteClient(2);
			client.Get("estimate.aspx");
			Assert.Contains("function ValidateAll()", client.Html);
			Assert.Contains("return ValidateAll()", client.Html);

			// A direct post skips the page's script check, so the server sees "abc", refuses it
			// and leaves ETC at 0.
			client.Post(PercentageOf(client, "Development"), "abc", "cmdSave", "Save");
			Assert.Contains("Saving Estimate error", ErrorMsg(client));
			Assert.Equal(0.0, (double)SiteClient.Scalar("SELECT ETC FROM ASSIGN WHERE ID = 5"));
		}
	}
}
