/*
 * Submits pending time and expenses through send.aspx for employee 1, whose submissions go to a
 * manager, and for employee 2, whose submissions do not. It then checks where the rows end up in
 * the database and how expenseList.aspx marks them. AddTime and ExpenseTests.AddExpense put
 * pending rows in the test week, Send posts both titles and both ranges at once, and the
 * assertions read SHEET, the pending and final tables, and CUSTOM. xUnit creates a new instance
 * for each test and calls Dispose after it; Dispose deletes everything the tests could have made
 * in the week and resets the stored submit ranges, so no test depends on another's rows.
 */
using System;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// send.aspx: John (1, workflows with a manager) and Mary (2, none) submit the week of November 23-29, 2026.
	public class SendTests : IDisposable
	{
		/// <summary>
		/// A condition on the seven days of the test week, as stored yyyyMMdd strings, shared by
		/// the cleanup and the checks.
		/// </summary>
		const string Range = "[DATE]>='20261123' AND [DATE]<='20261129'";

		public void Dispose()
		{
			// CUSTOM rows are found through the week's TRANS and ACTEXP rows, so they have to be
			// deleted before the loop below deletes those rows.
			SiteClient.Execute("DELETE FROM CUSTOM WHERE (LINKTYPE='M' AND LINKID IN (SELECT ID FROM TRANS WHERE EMPLOYEE=2 AND " + Range + "))" +
				" OR (LINKTYPE='X' AND LINKID IN (SELECT ID FROM ACTEXP WHERE EMPLOYEE=2 AND " + Range + "))");
			SiteClient.Execute("DELETE FROM TEMPCUSTOM WHERE NAME='SendTestField'");
			foreach (string strTable in new string[] {"TEMPTRANS", "TEMPACTEXP", "TRANS", "ACTEXP"})
				SiteClient.Execute("DELETE FROM " + strTable + " WHERE EMPLOYEE IN (1,2) AND " + Range);
			SiteClient.Execute("DELETE FROM SHEET WHERE TITLE LIKE 'Send test%'");
			// Send stores the submitted range in these fields (see the TSDFROM check), so they are
			// reset to the values that ARangeStartingTodayIsRefused expects.
			SiteClient.Execute("UPDATE EMPPREFS SET TSDFROM='20261207', TSDDAYS=6, TSDOFFSET=3, TSDINC='F', ESDFROM='20261207', ESDDAYS=6, ESDOFFSET=3, ESDINC='F' WHERE EMPLOYEE IN (1,2)");
		}

		static Guid AddTime(int iEmployee, int iProject, int iTask, string strDate)
		{
			Guid id = Guid.NewGuid();
			// Inserts an 8-hour entry from 0900 to 1700. The new id is returned so that custom
			// fields can be linked to it.
			SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('" + id + "','" + Guid.Empty + "'," + iProject + "," + iTask + "," +
				iEmployee + ",'" + strDate + "','0900','1700',8,1,-1,'send test time')");
			return id;
		}

		static SiteClient Send(int iEmployee, string strFrom, string strTo)
		{
			SiteClient client = new SiteClient(iEmployee);
			client.Get("send.aspx");
			// Both forms get the same range. Titles that start with "Send test" are what Dispose
			// and the SHEET checks look for.
			client.Post("txtTimesheetTitle", "Send test time", "txtExpenseTitle", "Send test expenses", "txtTFrom", strFrom, "txtTTo", strTo,
				"txtEFrom", strFrom, "txtETo", strTo, "cmdSend", "Submit");
			return client;
		}

		[Fact]
		public void WithAManagerTimeAndExpensesGoOnSheetsUnderReview()
		{
			AddTime(1, 1, 2, "20261124");
			ExpenseTests.AddExpense(1, "20261124", 30, "send test expense");
			SiteClient client = Send(1, "11/23/2026", "11/29/2026");
			// The script that reloads the expense frame carries the from date URL-encoded, with
			// each "/" written as "%2f".
			Assert.Contains("parent.expensesheetFrame.location = 'expenseList.aspx?from=11%2f23%2f2026", client.Html);

			// With a manager, the time sheet is stored with status U for manager 3, and the rows
			// stay in the pending tables pointing at their sheet.
			Assert.Equal("U", SiteClient.Scalar("SELECT STATUS FROM SHEET WHERE TITLE='Send test time' AND MANAGER=3"));
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPTRANS WHERE SHEET=(SELECT ID FROM SHEET WHERE TITLE='Send test time')"));
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPACTEXP WHERE SHEET=(SELECT ID FROM SHEET WHERE TITLE='Send test expenses' AND STATUS='U')"));
			Assert.Equal(new DateTime(2026, 11, 23), SiteClient.Scalar("SELECT TSDFROM FROM EMPPREFS WHERE EMPLOYEE=1"));

			client.Get("expenseList.aspx?from=11/23/2026&to=11/29/2026");
			// A sent expense shows sent.gif and has neither an edit link nor a checkbox.
			string strRow = ExpenseTests.Row(client.Html, "send test expense");
			Assert.Contains("sent.gif", strRow);
			Assert.DoesNotContain("EditRow", strRow);
			Assert.DoesNotContain("checkbox", strRow);
		}

		[Fact]
		public void WithoutAManagerTheyGoStraightIntoTransAndActexpWithCustomFields()
		{
			Guid idTime = AddTime(2, 1, 2, "20261125");
			Guid idExpense = ExpenseTests.AddExpense(2, "20261125", 45, "send test expense");
			// TEMPCUSTOM links a value to the pending row's ID. After sending, the value must be
			// found in CUSTOM through the new TRANS or ACTEXP ID, with LINKTYPE M for time and X
			// for expenses.
			SiteClient.Execute("INSERT INTO TEMPCUSTOM VALUES ('" + idTime + "','SendTestField','on file')");
			SiteClient.Execute("INSERT INTO TEMPCUSTOM VALUES ('" + idExpense + "','SendTestField','on file')");
			SiteClient client = Send(2, "11/23/2026", "11/29/2026");

			// Without a manager the pending rows are gone, and the final rows keep the 8 hours and
			// the 45.00 amount.
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPTRANS WHERE EMPLOYEE=2 AND " + Range));
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPACTEXP WHERE EMPLOYEE=2 AND " + Range));
			Assert.Equal(8.0, SiteClient.Scalar("SELECT TOTAL FROM TRANS WHERE EMPLOYEE=2 AND " + Range));
			Assert.Equal(45.0, SiteClient.Scalar("SELECT AMOUNT FROM ACTEXP WHERE EMPLOYEE=2 AND " + Range));
			Assert.Equal(2, SiteClient.Scalar("SELECT [GROUP] FROM ACTEXP WHERE EMPLOYEE=2 AND " + Range));
			Assert.Equal("on file", SiteClient.Scalar("SELECT VALUE FROM CUSTOM WHERE NAME='SendTestField' AND LINKTYPE='M' AND LINKID=(SELECT ID FROM TRANS WHERE EMPLOYEE=2 AND " + Range + ")"));
			Assert.Equal("on file", SiteClient.Scalar("SELECT VALUE FROM CUSTOM WHERE NAME='SendTestField' AND LINKTYPE='X' AND LINKID=(SELECT ID FROM ACTEXP WHERE EMPLOYEE=2 AND " + Range + ")"));

			client.Get("expenseList.aspx?from=11/23/2026&to=11/29/2026");
			// The list then marks the row approved instead of sent.
			Assert.Contains("approved.gif", ExpenseTests.Row(client.Html, "send test expense"));
		}

		[Fact]
		public void WithoutAManagerTimeOfATaskNotAssignedTakesTheTaskProrating()
		{
			// Mary has no assignment of Website Redesign / Design: the group rate and TASK.PRORATE are taken
			AddTime(2, 1, 1, "20261126");
			Send(2, "11/23/2026", "11/29/2026");
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPTRANS WHERE EMPLOYEE=2 AND " + Range));
			Assert.Equal(110.0, SiteClient.Scalar("SELECT EMPRATE FROM TRANS WHERE EMPLOYEE=2 AND TASK=1 AND " + Range));
			Assert.Equal(1.0, SiteClient.Scalar("SELECT PRORATE FROM TRANS WHERE EMPLOYEE=2 AND TASK=1 AND " + Range));
		}

		[Fact]
		public void ASheetThatCannotBeStoredIsReportedAndNothingIsSent()
		{
			// SHEET.TITLE holds 100 characters
			string strTitle = new string('t', 101);
			AddTime(1, 1, 2, "20261124");
			ExpenseTests.AddExpense(1, "20261124", 30, "send test expense");
			SiteClient client = new SiteClient(1);
			client.Get("send.aspx");
			client.Post("txtTimesheetTitle", strTitle, "txtExpenseTitle", "Send test expenses", "txtTFrom", "11/23/2026", "txtTTo", "11/29/2026",
				"txtEFrom", "11/23/2026", "txtETo", "11/29/2026", "cmdSend", "Submit");
			// The over-long title makes saving fail. The page must show an error, skip the frame
			// reload, and move no pending time row onto a sheet.
			Assert.False(string.IsNullOrEmpty(ExpenseTests.Value(client.Html, "ErrorMsg")));
			Assert.DoesNotContain("parent.expensesheetFrame.location = 'expenseList.aspx", client.Html);
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPTRANS WHERE EMPLOYEE=1 AND SHEET<>'" + Guid.Empty + "' AND " + Range));

			// Posting ckbT as null leaves it out of the form. That unticks the time part, so only
			// the expense sheet, now with the long title, is tried.
			client.Post("ckbT", null, "txtExpenseTitle", strTitle, "ErrorMsg", "", "cmdSend", "Submit");
			Assert.False(string.IsNullOrEmpty(ExpenseTests.Value(client.Html, "ErrorMsg")));
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPACTEXP WHERE EMPLOYEE=1 AND SHEET<>'" + Guid.Empty + "' AND " + Range));

			// a title with an apostrophe is stored as typed
			client.Post("ckbT", "on", "txtTimesheetTitle", "Send test John's time", "txtExpenseTitle", "Send test expenses", "ErrorMsg", "", "cmdSend", "Submit");
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(ID) FROM SHEET WHERE TITLE='Send test John''s time'"));
		}

		[Fact]
		public void RangeWithNothingToSubmitIsReported()
		{
			// A range before any sample data has nothing to submit, and no sheet is created.
			SiteClient client = Send(1, "1/5/2025", "1/11/2025");
			Assert.Equal("There are no time entries to submit in this given date range.", ExpenseTests.Value(client.Html, "ErrorMsg"));
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM SHEET WHERE TITLE LIKE 'Send test%'"));
		}

		[Fact]
		public void ARangeStartingTodayIsRefusedAndNothingIsSent()
		{
			// The entry is dated today in stored form, while the form gets M/d/yyyy. The range
			// starts today and spans a week.
			string strToday = DateTime.Today.ToString("yyyyMMdd");
			AddTime(2, 1, 2, strToday);
			try
			{
				SiteClient client = Send(2, DateTime.Today.ToString("M/d/yyyy"), DateTime.Today.AddDays(6).ToString("M/d/yyyy"));
				Assert.Equal(" The Start Date must later than Stop date in Timesheet! ", ExpenseTests.Value(client.Html, "ErrorMsg"));
				// The entry stays pending, and the stored start keeps the value Dispose set.
				Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPTRANS WHERE EMPLOYEE=2 AND [DATE]='" + strToday + "'"));
				Assert.Equal(new DateTime(2026, 12, 7), SiteClient.Scalar("SELECT TSDFROM FROM EMPPREFS WHERE EMPLOYEE=2"));
			}
			finally
			{
				// Dispose only cleans the test week, so today's rows are removed here, including
				// any that reached TRANS.
				SiteClient.Execute("DELETE FROM TEMPTRANS WHERE EMPLOYEE=2 AND [DATE]='" + strToday + "'");
				SiteClient.Execute("DELETE FROM TRANS WHERE EMPLOYEE=2 AND [DATE]='" + strToday + "'");
			}
		}

		[Fact]
		public void AccrualPastTheMaximumIsWarnedAndCanBeSubmittedAnyway()
		{
			AddTime(1, 1, 1, "20261126");
			// Raising the adjustment of task 90 to 45 puts the accrual past its maximum. The
			// finally block sets it back to 32.
			SiteClient.Execute("UPDATE EMPLOYEETIMATTACC SET ADJUSTMENT=45 WHERE EMPLOYEE=1 AND TASK=90");
			try
			{
				SiteClient client = Send(1, "11/23/2026", "11/29/2026");
				// The first submit only fills hidden_if_exceed with a warning and stores no sheet.
				Assert.False(string.IsNullOrEmpty(ExpenseTests.Value(client.Html, "hidden_if_exceed")));
				Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(ID) FROM SHEET WHERE TITLE LIKE 'Send test%'"));

				// Posting back with __EVENTTARGET set to hidden_if_exceed confirms the warning.
				// The sheet is then stored under review with the entry on it.
				client.Post("__EVENTTARGET", "hidden_if_exceed");
				Assert.Equal("U", SiteClient.Scalar("SELECT STATUS FROM SHEET WHERE TITLE='Send test time'"));
				Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(ID) FROM TEMPTRANS WHERE SHEET=(SELECT ID FROM SHEET WHERE TITLE='Send test time')"));
			}
			finally
			{
				SiteClient.Execute("UPDATE EMPLOYEETIMATTACC SET ADJUSTMENT=32 WHERE EMPLOYEE=1 AND TASK=90");
			}
		}
	}
}
