/*
 * Drives the bulk time week grid through the running site with a SiteClient. Each test then checks
 * the stored entries in TEMPTRANS by SQL and the returned HTML by text or pattern. Clean removes
 * the two test employees' entries of one fixed week, together with their custom values and sheets.
 * OpenWeek opens the grid as an employee and posts that week's first day, so grid column 0 is that
 * day. Tests that write data call Clean before and after, and so depend on no other entries in
 * that week.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// bulktime.aspx (week grid), customfields.aspx and estimate.aspx through the running site,
	// in the week of November 16-22, 2026.
	public class BulkTimeTests
	{
		/// <summary>
		/// The SQL BETWEEN bound includes both ends, covering all seven days the grid shows.
		/// </summary>
		const string Week = "'20261116' AND '20261122'";

		// John (1) and Mary (2) start with no entries of their own in the week
		static void Clean()
		{
			// Custom values and sheets are found through TEMPTRANS, so they are deleted before the
			// entries that point at them.
			SiteClient.Execute("DELETE FROM TEMPCUSTOM WHERE ID IN (SELECT ID FROM TEMPTRANS WHERE EMPLOYEE IN (1, 2) AND [DATE] BETWEEN " + Week + ")");
			SiteClient.Execute("DELETE FROM SHEET WHERE ID IN (SELECT SHEET FROM TEMPTRANS WHERE EMPLOYEE IN (1, 2) AND [DATE] BETWEEN " + Week + ")");
			SiteClient.Execute("DELETE FROM TEMPTRANS WHERE EMPLOYEE IN (1, 2) AND [DATE] BETWEEN " + Week);
			// Removes the review test's sheet by title, even when no entry points at it any more.
			SiteClient.Execute("DELETE FROM SHEET WHERE EMPLOYEE = 1 AND TITLE = 'Bulk time test sheet'");
		}

		static SiteClient OpenWeek(int iEmployee)
		{
			SiteClient client = new SiteClient(iEmployee);
			client.Get("bulktime.aspx");
			// Go reloads the grid for the week starting on the posted date. Each entry lands in
			// column (entry date − start date).Days, as MakeDisplayTable computes it, so only
			// offsets 0 to 6 appear.
			client.Post("txtDate", "11/16/2026", "cmdGo", "Go");
			return client;
		}

		static object Entry(int iEmployee, string strDate, string strColumn)
		{
			// Returns null when the employee has no entry on that day, which the review test uses
			// to prove a deletion.
			return SiteClient.Scalar("SELECT " + strColumn + " FROM TEMPTRANS WHERE EMPLOYEE = " + iEmployee + " AND [DATE] = '" + strDate + "'");
		}

		static void AddEntry(int iEmployee, string strSheet, int iProject, int iTask, string strDate, double dHours)
		{
			// Inserts one entry from 08:00 to 10:00 with the given total, overtime ids of 0 and
			// the description "test".
			SiteClient.Execute("INSERT INTO TEMPTRANS (ID, SHEET, PROJECT, TASK, EMPLOYEE, [DATE], START, STOP, TOTAL, OTCOSTID, OTRATEID, [DESC]) VALUES ('"
				+ Guid.NewGuid() + "', '" + strSheet + "', " + iProject + ", " + iTask + ", " + iEmployee + ", '" + strDate + "', '0800', '1000', " + dHours + ", 0, 0, 'test')");
		}

		[Fact]
		public void HoursTypedInTheFooterBecomeANewRow()
		{
			Clean();
			SiteClient client = OpenWeek(2);
			// choosing the project posts back and lists its tasks (Mary: Development only)
			client.Post("__EVENTTARGET", "cboProject", "cboProject", "1");
			Assert.Equal("2", SiteClient.FormFields(client.Html)["cboTask"]);
			// The footer boxes add hours for the chosen project and task. Here 3 hours go on the
			// first day and 4.5 on the third, giving exactly two entries.
			client.Post("txtDayInput_0_0", "3", "txtDayInput_2_2", "4.5", "cmdSave", "Save");

			Assert.Equal(2, (int)Entry(2, "20261116", "TASK"));
			Assert.Equal(3.0, (double)Entry(2, "20261116", "TOTAL"));
			Assert.Equal(4.5, (double)Entry(2, "20261118", "TOTAL"));
			Assert.Equal(2, (int)SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE = 2 AND [DATE] BETWEEN " + Week));
			Assert.Matches("Website Redesign</td><td>Development", client.Html);
			// The new row shows its hours with two decimals; the pattern accepts the id and value
			// attributes in either order.
			Assert.Matches("id=\"txtDay_0_0\"[^>]*value=\"3.00\"|value=\"3.00\"[^>]*id=\"txtDay_0_0\"", client.Html);
			Clean();
		}

		[Fact]
		public void ADateThatIsNotADateShowsTheWeekOfToday()
		{
			SiteClient client = new SiteClient(2);
			client.Get("bulktime.aspx");
			client.Post("txtDate", "next week", "cmdGo", "Go");
			// A date that does not parse falls back to today, written as M/d/yyyy.
			Assert.Equal(DateTime.Today.ToString("M/d/yyyy"), SiteClient.FormFields(client.Html)["txtDate"]);
		}

		[Fact]
		public void HoursThatAreNotANumberAreRefusedAndNothingIsSaved()
		{
			Clean();
			SiteClient client = OpenWeek(2);
			// One bad value among the footer hours blocks the whole save, including the valid 3
			// hours.
			client.Post("cboProject", "1", "cboTask", "2", "txtDayInput_0_0", "3", "txtDayInput_1_1", "abc", "cmdSave", "Save");

			Assert.Contains("Input Data Error", SiteClient.Attribute(Regex.Match(client.Html, "<input[^>]*id=\"ErrorMsg\"[^>]*>").Value, "value"));
			Assert.Equal(0, (int)SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE = 2 AND [DATE] BETWEEN " + Week));
		}

		[Fact]
		public void CellHoursDescriptionCustomFieldsAndOvertimeAreKept()
		{
			Clean();
			AddEntry(1, Guid.Empty.ToString(), 1, 1, "20261117", 2);
			SiteClient client = OpenWeek(1);

			// click the Tuesday box of the row: the detail panel shows its description
			client.Post("TextboxName", "txtDay_0_1", "TextboxParam", "1\t1\t11/17/2026");
			Assert.Matches("id=\"txtDesc\"[^>]*value=\"test\"|value=\"test\"[^>]*id=\"txtDesc\"", client.Html);
			Assert.Contains("Time and a Half", client.Html);

			// Custom fields are posted as name and value on alternate lines. Save changes keeps
			// the edited row in the session table that MakeDisplayTable reuses until Save writes
			// it.
			client.Post("txtDesc", "Wireframes", "txtCustomFields", "Location\nClient site\n", "cboOTRATE", "2", "cboOTCOST", "3", "cmdSaveChanges", "Save changes");
			client.Post("txtDay_0_1", "6", "cmdSave", "Save");

			Assert.Equal(6.0, (double)Entry(1, "20261117", "TOTAL"));
			Assert.Equal("Wireframes", Entry(1, "20261117", "[DESC]"));
			Assert.Equal(2, (int)Entry(1, "20261117", "OTRATEID"));
			Assert.Equal(3, (int)Entry(1, "20261117", "OTCOSTID"));
			Assert.Equal("Client site", SiteClient.Scalar("SELECT VALUE FROM TEMPCUSTOM WHERE NAME = 'Location' AND ID = (SELECT ID FROM TEMPTRANS WHERE EMPLOYEE = 1 AND [DATE] = '20261117')"));
			Clean();
		}

		[Fact]
		public void TickedRowsEntriesOfTheWeekAreDeleted()
		{
			Clean();
			AddEntry(2, Guid.Empty.ToString(), 1, 2, "20261119", 2);
			AddEntry(2, Guid.Empty.ToString(), 1, 2, "20261120", 3);
			AddEntry(2, Guid.Empty.ToString(), 2, 3, "20261120", 1);
			SiteClient client = OpenWeek(2);
			// rows by project name: 0 Mobile App / Testing, 1 Website Redesign / Development
			client.Post("delete_1", "on", "cmdSave", "Save");

			Assert.Equal(0, (int)SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE = 2 AND PROJECT = 1 AND [DATE] BETWEEN " + Week));
			// The other project's entry on the same day is untouched.
			Assert.Equal(1.0, (double)SiteClient.Scalar("SELECT TOTAL FROM TEMPTRANS WHERE EMPLOYEE = 2 AND PROJECT = 2 AND [DATE] = '20261120'"));
			Assert.DoesNotContain("Website Redesign</td>", client.Html);
			Clean();
		}

		[Fact]
		public void ASaveThatFailsKeepsTheWeekAsItWas()
		{
			Clean();
			AddEntry(2, Guid.Empty.ToString(), 2, 3, "20261116", 2);
			AddEntry(2, Guid.Empty.ToString(), 1, 2, "20261117", 3);
			SiteClient client = OpenWeek(2);
			// rows: 0 Mobile App / Testing, 1 Website Redesign / Development; 20 hours from the day start of 8:00 pass midnight
			client.Post("txtDay_0_2", "20", "cmdSave", "Save");

			// One failing row aborts the whole save, so both earlier entries keep their totals and
			// no entry is added.
			Assert.Contains("Error occurred when update time enties.", SiteClient.FormFields(client.Html)["ErrorMsg"]);
			Assert.Equal(2.0, (double)Entry(2, "20261116", "TOTAL"));
			Assert.Equal(3.0, (double)Entry(2, "20261117", "TOTAL"));
			Assert.Equal(2, (int)SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE = 2 AND [DATE] BETWEEN " + Week));
			Clean();
		}

		[Fact]
		public void DaysUnderReviewShowAsLabelsAndAreKeptBySave()
		{
			Clean();
			Guid guidSheet = Guid.NewGuid();
			SiteClient.Execute("INSERT INTO SHEET VALUES ('" + guidSheet + "', 1, 3, 'U', 'Bulk time test sheet', '')");
			AddEntry(1, guidSheet.ToString(), 1, 2, "20261121", 5);
			AddEntry(1, Guid.Empty.ToString(), 1, 1, "20261116", 1);
			SiteClient client = OpenWeek(1);

			// A single entry that is not editable turns its whole day into labels in every row,
			// because MakeDisplayTable clears m_bEditable for that day.
			Assert.DoesNotContain("txtDay_0_5", client.Html);
			Assert.DoesNotContain("txtDayInput_5_5", client.Html);
			Assert.Contains("<span>5.00</span>", client.Html);
			Assert.Contains("txtDay_0_0", client.Html);

			// rows: 0 Design (Monday), 1 Development (Saturday, under review)
			client.Post("delete_0", "on", "cmdSave", "Save");
			// Deleting row 0 removes only its Monday entry; the Saturday entry under review
			// survives the save.
			Assert.Equal(5.0, (double)Entry(1, "20261121", "TOTAL"));
			Assert.Null(Entry(1, "20261116", "TOTAL"));
			Clean();
		}

		[Fact]
		public void CustomFieldsPopupListsThePairsAndAnEmptyPair()
		{
			SiteClient client = new SiteClient(2);
			client.Get("customfields.aspx?field=txtCustomFields");
			// Posting the text with flag 1 makes the popup split it into numbered name and value
			// boxes, plus one empty pair for adding.
			client.Post("FieldValue", "Location\nOffice\nReceipt\nAttached\n", "flag", "1");

			Assert.Equal("Location", SiteClient.FormFields(client.Html)[client.NameOf("NAME0")]);
			Assert.Equal("Office", SiteClient.FormFields(client.Html)[client.NameOf("VALUE1")]);
			Assert.Equal("Attached", SiteClient.FormFields(client.Html)[client.NameOf("VALUE3")]);
			Assert.NotNull(client.NameOf("NAME_ADD"));
			Assert.NotNull(client.NameOf("VALUE_ADD"));
		}
	}
}
