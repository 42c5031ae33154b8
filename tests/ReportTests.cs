/*
 * Drives the report pages as employee 1 through SiteClient and checks each report's rows against
 * the sample data plus rows that each test inserts and then removes. Report opens a page for a
 * range, posts the range back and flattens the report table into one string per row, "class:
 * cell|cell", so a whole report can be compared with a single Assert.Equal. December2026 wraps
 * Report for the whole month and also checks the period heading. Every inserted row has a fixed ID
 * and is deleted in a finally block, so each test starts from the same data. The two report.aspx
 * tests also put back the stored report range of employee 1 afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// report.aspx and the seven reports, as John (employee 1), on the December 2026 sample data (approved
	// time: Website Redesign/Design 12/7 9:00-17:00 8 h; approved expense: Website Redesign/Travel 12/7 120.50;
	// vacation accrual: 32 h carried over, 1 h per 8 h worked, at most 40) and on pending rows each test adds
	// in December and takes away again.
	public class ReportTests
	{
		// a report page opened for a range: its script posts the range in DateFrom and DateTo
		private static List<string> Report(string strPage, string strFrom, string strTo, out string strHtml)
		{
			// A new client logs in as employee 1 with a fresh session row. The GET has to come
			// first, because Post sends back the fields of the page last opened.
			SiteClient client = new SiteClient(1);
			client.Get(strPage + "?from=" + strFrom + "&to=" + strTo);
			// The range goes in DateFrom and DateTo, laid over whatever fields the GET page held.
			// The answer is the rendered report.
			strHtml = client.Post("DateFrom", strFrom, "DateTo", strTo);
			List<string> rows = new List<string>();
			// Only the table with id TableReport is read, lazily up to its first closing tag, so
			// no other table on the page adds rows. If that table is missing, the match is empty
			// and no rows come back.
			string strTable = Regex.Match(strHtml, "<table id=\"TableReport\".*?</table>", RegexOptions.Singleline).Value;
			// Group 2 is the row's class, or empty when the tr has none. That is how the no-data
			// row becomes ": No data available for this report."
			foreach (Match tr in Regex.Matches(strTable, "<tr( class=\"(\\w+)\")?>(.*?)</tr>", RegexOptions.Singleline))
			{
				List<string> cells = new List<string>();
				// Each cell is HTML-decoded, its non-breaking spaces become plain spaces, and the
				// text is trimmed, so cells padded with &nbsp; compare as empty.
				foreach (Match td in Regex.Matches(tr.Groups[3].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline))
					cells.Add(HttpUtility.HtmlDecode(td.Groups[1].Value).Replace('\u00a0', ' ').Trim());
				// Cells are joined with "|" and only trailing pipes are dropped: cells "Total",
				// "", "", "", "10.00", "" give "Total||||10.00", while empty cells in the middle
				// stay.
				rows.Add(tr.Groups[2].Value + ": " + string.Join("|", cells).TrimEnd('|'));
			}
			return rows;
		}

		private static List<string> December2026(string strPage)
		{
			string strHtml;
			List<string> rows = Report(strPage, "12/1/2026", "12/31/2026", out strHtml);
			// The heading proves that the posted range was taken exactly as given, with weekday
			// names as the page formats them.
			Assert.Contains("REPORTING PERIOD: From Tuesday, December 1, 2026 to Thursday, December 31, 2026", strHtml);
			return rows;
		}

		// John's pending time (12/7 17:00-19:00 and 12/8 9:00-10:00, Mobile App/Testing) and expense (12/8 Mobile App/Meals 30.25)
		private static void WithPendingRows(Action test)
		{
			// The values follow the table's column order. The fixed IDs let the finally block
			// delete exactly these rows.
			SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('7a7a7a7a-0000-0000-0000-000000000071', NULL, 2, 3, 1, '20261207', '1700', '1900', 2, 0, -1, 'report test pending')");
			SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('7a7a7a7a-0000-0000-0000-000000000072', NULL, 2, 3, 1, '20261208', '0900', '1000', 1, 0, -1, 'report test pending 2')");
			SiteClient.Execute("INSERT INTO TEMPACTEXP VALUES ('7a7a7a7a-0000-0000-0000-000000000073', NULL, 2, 1, 2, '20261208', '', 'R-1', 30.25, 1, 0, 0, 0, 'report test lunch', 'T', 'T')");
			// The finally block deletes the rows even when an assertion throws, so later tests see
			// only the sample data.
			try { test(); }
			finally
			{
				SiteClient.Execute("DELETE FROM TEMPTRANS WHERE ID IN ('7a7a7a7a-0000-0000-0000-000000000071', '7a7a7a7a-0000-0000-0000-000000000072')");
				SiteClient.Execute("DELETE FROM TEMPACTEXP WHERE ID = '7a7a7a7a-0000-0000-0000-000000000073'");
			}
		}

		private static void RestoreJohnsRange()
		{
			// Puts back the stored range the report.aspx tests expect: from the first of the month
			// for 30 days, which report.aspx shows as the month's first and last day.
			SiteClient.Execute("UPDATE EMPPREFS SET RDFROM='20261201', RDDAYS=30, RDOFFSET=9, RDINC='F' WHERE EMPLOYEE=1");
		}

		[Fact]
		public void ReportPageKeepsTheChosenRangeAndAutoFlagAndOffersTheSevenReports()
		{
			try
			{
				SiteClient client = new SiteClient(1);
				client.Get("report.aspx");
				// The fields start from the range stored in EMPPREFS, not from today.
				Assert.Equal("12/1/2026", SiteClient.FormFields(client.Html)["txtFrom"]);
				Assert.Equal("12/31/2026", SiteClient.FormFields(client.Html)["txtTo"]);
				Assert.Contains("onclick=\" return ValidateIt();", client.Html);
				// the radio values are the pages ValidateIt opens: the order of ReportName, then the accruals
				List<string> items = new List<string>();
				// Captures each report radio's value together with the label that follows it. The
				// list keeps the order of the page.
				foreach (Match m in Regex.Matches(client.Html, "value=\"(rep_\\w+\\.aspx)\"[^>]*/>\\s*<label[^>]*>([^<]*)</label>"))
					items.Add(m.Groups[1].Value + " " + m.Groups[2].Value);
				Assert.Equal(new[] { "rep_time.aspx Timesheet", "rep_time_protas.aspx Total hours by project and task",
					"rep_time_tas.aspx Total hours by task", "rep_expense.aspx Expense list",
					"rep_expense_pro.aspx Expense totals by project and category", "rep_expense_cate.aspx Expense totals by category",
					"rep_accrue.aspx Accrual results" }, items);

				// Previewing with the auto box ticked stores the range: 15 days from start to end,
				// plus an offset counted from today.
				client.Post("txtFrom", "1/5/2025", "txtTo", "1/20/2025", "ckbAuto", "on", "cmdPreview", "Preview");
				Assert.Equal(new DateTime(2025, 1, 5), SiteClient.Scalar("SELECT RDFROM FROM EMPPREFS WHERE EMPLOYEE=1"));
				Assert.Equal(15, SiteClient.Scalar("SELECT RDDAYS FROM EMPPREFS WHERE EMPLOYEE=1"));
				// RDOFFSET counts the days from the start to today, so the expected value has to
				// be computed at run time.
				Assert.Equal((DateTime.Today - new DateTime(2025, 1, 5)).Days, SiteClient.Scalar("SELECT RDOFFSET FROM EMPPREFS WHERE EMPLOYEE=1"));

				// Reopening the page proves that it reads back the stored range and the ticked
				// box.
				client.Get("report.aspx");
				Assert.Equal("1/5/2025", SiteClient.FormFields(client.Html)["txtFrom"]);
				Assert.Equal("1/20/2025", SiteClient.FormFields(client.Html)["txtTo"]);
				Assert.Equal("on", SiteClient.FormFields(client.Html)["ckbAuto"]);
			}
			finally
			{
				// The preview above overwrote the stored range, so it is put back even if an
				// assertion failed.
				RestoreJohnsRange();
			}
		}

		[Fact]
		public void ReportPageRefusesARangeEndingBeforeItStartsOrStartingAfterToday()
		{
			try
			{
				SiteClient client = new SiteClient(1);
				client.Get("report.aspx");
				// A range whose end comes before its start is refused.
				client.Post("txtFrom", "1/20/2025", "txtTo", "1/5/2025", "cmdPreview", "Preview");
				Assert.Equal("To date must later than from date!", SiteClient.FormFields(client.Html)["ErrorMsg"]);
				string strTomorrow = DateTime.Today.AddDays(1).ToString("M/d/yyyy");
				// ErrorMsg is posted empty because Post resends the fields of the last page, which
				// would still carry the first error. The expected text keeps the page's leading
				// space.
				client.Post("txtFrom", strTomorrow, "txtTo", strTomorrow, "ErrorMsg", "", "cmdPreview", "Preview");
				Assert.Equal(" Your from date is previous to current date!", SiteClient.FormFields(client.Html)["ErrorMsg"]);
				// After both refusals the stored start is still the restored one, so nothing
				// refused was saved.
				Assert.Equal(new DateTime(2026, 12, 1), SiteClient.Scalar("SELECT RDFROM FROM EMPPREFS WHERE EMPLOYEE=1"));
			}
			finally
			{
				RestoreJohnsRange();
			}
		}

		[Fact]
		public void TimesheetListsPendingAndApprovedTimeDayByDay()
		{
			// Each day gets a white heading, one colored row per entry and a total. The 2 pending
			// hours plus 8 approved hours give 10.00 for the first day, and 10 + 1 gives the grand
			// total of 11.
			WithPendingRows(() => Assert.Equal(new[] {
				"RowWhite: Monday, December 7, 2026",
				"RowColor: Mobile App|Testing|5:00 PM|7:00 PM|2.00||report test pending",
				"RowColor: Website Redesign|Design|9:00 AM|5:00 PM|8.00||Design work",
				"RowWhite: Total||||10.00",
				"RowWhite: Tuesday, December 8, 2026",
				"RowColor: Mobile App|Testing|9:00 AM|10:00 AM|1.00||report test pending 2",
				"RowWhite: Total||||1.00",
				"RowWhite: Grand Total||||11" }, December2026("rep_time.aspx")));
		}

		/// <summary>
		/// Shares come from 3 Testing hours and 8 Design hours out of 11: 3/11 = 27.27% and 8/11 =
		/// 72.73%. The estimates 20 and 40 add up to the 60.00 in the grand total row.
		/// </summary>
		[Fact]
		public void HoursByProjectAndTaskGiveShareEstimateAndPercentComplete()
		{
			// share of all hours; estimate ASSIGN.HOURS; percent complete ETC/HOURS (John P1/T1: 10 of 40)
			WithPendingRows(() => Assert.Equal(new[] {
				"RowColor: Mobile App|Testing|3.00|27.27%|20.00|0.00",
				"RowColor: Total :||3.00|27.27%|20",
				"RowWhite: Website Redesign|Design|8.00|72.73%|40.00|25.00",
				"RowWhite: Total :||8.00|72.73%|40",
				"RowWhite: Grand Total||11.00|100%|60.00" }, December2026("rep_time_protas.aspx")));
		}

		[Fact]
		public void HoursByTaskGiveTheShareOfEachTask()
		{
			// Tasks are listed by name, not by project. Design has 8 of the 11 hours (72.73%) and
			// Testing has 3 (27.27%).
			WithPendingRows(() => Assert.Equal(new[] {
				"RowWhite: Design|8.00|72.73%",
				"RowColor: Testing|3.00|27.27%",
				"RowWhite: Grand Total :|11.00|100%" }, December2026("rep_time_tas.aspx")));
		}

		[Fact]
		public void ExpenseListGivesPendingAndApprovedExpensesDayByDay()
		{
			// Expenses are grouped by day. The approved travel of 120.50 plus the pending lunch of
			// 30.25 give 150.75.
			WithPendingRows(() => Assert.Equal(new[] {
				"RowWhite: 12/7/2026",
				"RowColor: Website Redesign|Travel|INV-2001|$120.50||Taxi to the client site",
				"RowWhite: |||$120.50",
				"RowWhite: 12/8/2026",
				"RowColor: Mobile App|Meals|R-1|$30.25||report test lunch",
				"RowWhite: Total|||$30.25",
				"RowWhite: Grand Total|||$150.75" }, December2026("rep_expense.aspx")));
		}

		[Fact]
		public void ExpensesByProjectAndCategory()
		{
			// Rows of one project share a class, and the classes alternate from project to
			// project, as in the time reports.
			WithPendingRows(() => Assert.Equal(new[] {
				"RowColor: Mobile App|Meals|$30.25",
				"RowColor: Total :||$30.25",
				"RowWhite: Website Redesign|Travel|$120.50",
				"RowWhite: Total :||$120.50",
				"RowWhite: Grand Total||$150.75" }, December2026("rep_expense_pro.aspx")));
		}

		[Fact]
		public void AProjectWhoseExpensesComeToNothingKeepsItsTotal()
		{
			// a refund of the pending lunch: Mobile App's expenses come to 0.00, and Website Redesign follows
			SiteClient.Execute("INSERT INTO TEMPACTEXP VALUES ('7a7a7a7a-0000-0000-0000-000000000078', NULL, 2, 1, 2, '20261209', '', 'R-4', -30.25, 1, 0, 0, 0, 'report test refund', 'T', 'T')");
			try
			{
				WithPendingRows(() => Assert.Equal(new[] {
					"RowColor: Mobile App|Meals|$0.00",
					"RowColor: Total :||$0.00",
					"RowWhite: Website Redesign|Travel|$120.50",
					"RowWhite: Total :||$120.50",
					"RowWhite: Grand Total||$120.50" }, December2026("rep_expense_pro.aspx")));
			}
			finally
			{
				SiteClient.Execute("DELETE FROM TEMPACTEXP WHERE ID = '7a7a7a7a-0000-0000-0000-000000000078'");
			}
		}

		[Fact]
		public void ExpensesByCategory()
		{
			WithPendingRows(() =>
			{
				string strHtml;
				// Report is called directly rather than through December2026, so the HTML stays at
				// hand for the heading check below.
				Assert.Equal(new[] {
					"RowWhite: Meals|$30.25",
					"RowColor: Travel|$120.50",
					"RowWhite: Grand Total :|$150.75" }, Report("rep_expense_cate.aspx", "12/1/2026", "12/31/2026", out strHtml));
				Assert.Contains("TOTAL Expenses BY CATEGORY", strHtml);
			});
		}

		[Fact]
		public void TimeAndExpensesWithoutTheirTaskCategoryProjectOrAssignmentAreStillTotalled()
		{
			// pending 12/9: Mobile App 4 h on task 999, 1 h on Design (no assignment of John), 12.00 in category 999
			// and 5.00 of Meals on project 999; tasks, categories and projects 999 do not exist
			SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('7a7a7a7a-0000-0000-0000-000000000074', NULL, 2, 999, 1, '20261209', '0900', '1300', 4, 0, -1, 'report test no task')");
			SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('7a7a7a7a-0000-0000-0000-000000000076', NULL, 2, 1, 1, '20261209', '1300', '1400', 1, 0, -1, 'report test no assignment')");
			SiteClient.Execute("INSERT INTO TEMPACTEXP VALUES ('7a7a7a7a-0000-0000-0000-000000000075', NULL, 2, 1, 999, '20261209', '', 'R-2', 12, 1, 0, 0, 0, 'report test no category', 'T', 'T')");
			SiteClient.Execute("INSERT INTO TEMPACTEXP VALUES ('7a7a7a7a-0000-0000-0000-000000000077', NULL, 999, 1, 2, '20261209', '', 'R-3', 5, 1, 0, 0, 0, 'report test no project', 'T', 'T')");
			try
			{
				// Worked shares: Mobile App has 1 + 4 = 5 of 13 hours (38.46%), split into 7.69%
				// and 30.77%. Design has 8 of 13 (61.54%). Only the assigned Website Redesign task
				// brings an estimate, so the grand estimate is 40.00.
				Assert.Equal(new[] {
					"RowColor: Mobile App|Design|1.00|7.69%|0.00|0.00",
					"RowColor: |Unknown|4.00|30.77%|0.00|0.00",
					"RowColor: Total :||5.00|38.46%|0",
					"RowWhite: Website Redesign|Design|8.00|61.54%|40.00|25.00",
					"RowWhite: Total :||8.00|61.54%|40",
					"RowWhite: Grand Total||13.00|100%|40.00" }, December2026("rep_time_protas.aspx"));
				// By task, the Design hours of both projects are added together: 8 + 1 = 9 of 13,
				// which is 69.23%.
				Assert.Equal(new[] {
					"RowWhite: Design|9.00|69.23%",
					"RowColor: Unknown|4.00|30.77%",
					"RowWhite: Grand Total :|13.00|100%" }, December2026("rep_time_tas.aspx"));
				// The missing category shows as [None] under its project, and the missing project
				// as Unknown. The total is 12.00 + 120.50 + 5.00 = 137.50.
				Assert.Equal(new[] {
					"RowColor: Mobile App|[None]|$12.00",
					"RowColor: Total :||$12.00",
					"RowWhite: Website Redesign|Travel|$120.50",
					"RowWhite: Total :||$120.50",
					"RowColor: Unknown||$5.00",
					"RowColor: Total :||$5.00",
					"RowWhite: Grand Total||$137.50" }, December2026("rep_expense_pro.aspx"));
				// By category, Meals keeps the 5.00 booked on the missing project. The missing
				// category comes last, as "[None] or Unknown Category".
				Assert.Equal(new[] {
					"RowWhite: Meals|$5.00",
					"RowColor: Travel|$120.50",
					"RowWhite: [None] or Unknown Category|$12.00",
					"RowColor: Grand Total :|$137.50" }, December2026("rep_expense_cate.aspx"));
			}
			finally
			{
				// Removes the four rows by their fixed IDs, time rows and expense rows separately.
				SiteClient.Execute("DELETE FROM TEMPTRANS WHERE ID IN ('7a7a7a7a-0000-0000-0000-000000000074', '7a7a7a7a-0000-0000-0000-000000000076')");
				SiteClient.Execute("DELETE FROM TEMPACTEXP WHERE ID IN ('7a7a7a7a-0000-0000-0000-000000000075', '7a7a7a7a-0000-0000-0000-000000000077')");
			}
		}

		/// <summary>
		/// The text gives the balance, 33, while the last cell holds the carried-over 32.
		/// </summary>
		[Fact]
		public void AccrualReportGivesTheHoursLeft()
		{
			// 32 carried over + 1 per 8 approved hours worked (8); pending time does not count
			WithPendingRows(() => Assert.Equal(new[] {
				"RowWhite: 33.00 available hours left for  Vacation starting from Thursday, January 1, 2026|1/1/2026|32" },
				December2026("rep_accrue.aspx")));
		}

		[Fact]
		public void AccrualCountsWholeUnitsOfApprovedWorkAndTakesOffTheVacationTaken()
		{
			// approved: 9 h of Mobile App/Testing (17 h worked in all: 2 units) and 3 h of Time Off/Vacation
			SiteClient.Execute("INSERT INTO TRANS VALUES (900071, 2, 3, 1, 10, '20261215', '0900', '1800', 9, 'report test work', 'T', 'F', 'T', 75, 40, 1, 0, 0, 2, 1, 0, -1, 'F', 'F', '')");
			SiteClient.Execute("INSERT INTO TRANS VALUES (900072, 99, 90, 1, 10, '20261216', '0900', '1200', 3, 'report test vacation', 'F', 'F', 'T', 0, 40, 0, 0, 0, 2, 1, 0, -1, 'F', 'F', '')");
			try
			{
				Assert.Equal(new[] { "RowWhite: 31.00 available hours left for  Vacation starting from Thursday, January 1, 2026|1/1/2026|32" },
					December2026("rep_accrue.aspx"));
			}
			finally
			{
				// Both approved rows are deleted by ID, so the accrual test before this one still
				// sees 33.
				SiteClient.Execute("DELETE FROM TRANS WHERE ID IN (900071, 900072)");
			}
		}

		[Fact]
		public void ARangeWithNoDataSaysSo()
		{
			string strHtml;
			// The accrual page is not in this loop. Each of the six other pages, opened for a
			// range before the sample data, gives one row with no class that carries the message.
			foreach (string strPage in new[] { "rep_time.aspx", "rep_time_protas.aspx", "rep_time_tas.aspx", "rep_expense.aspx", "rep_expense_pro.aspx", "rep_expense_cate.aspx" })
				Assert.Equal(new[] { ": No data available for this report." }, Report(strPage, "1/5/2025", "1/20/2025", out strHtml));
		}
	}
}
