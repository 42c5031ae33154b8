/*
 * Exercises the time pages as employee 1: saving entries on timer.aspx, listing, editing and
 * deleting them on timerlist.aspx, and picking a date on calendar.aspx. Each test works on its own
 * day of the week that List covers and clears that day first with Clear, so leftover rows from an
 * earlier run cannot change its counts. Timer opens a fresh entry page and Save fills it in and
 * submits it. Entry, Row and ErrorMsg read the result back from TEMPTRANS, from the list HTML, or
 * from the page's ErrorMsg field.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// timerframe.htm, timer.aspx (record and edit an entry), timerlist.aspx (list and delete), calendar.aspx.
	// John's entries on November 2-8, 2026, a day per test.
	public class TimeTests
	{
		/// <summary>
		/// The list page for the week that every test writes in.
		/// </summary>
		private const string List = "timerlist.aspx?from=11/2/2026&to=11/8/2026";

		private static void Clear(string strDate)
		{
			// Custom fields are found through the day's entries, so they have to be deleted before
			// the entries themselves.
			SiteClient.Execute("DELETE FROM TEMPCUSTOM WHERE ID IN (SELECT ID FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='" + strDate + "')");
			SiteClient.Execute("DELETE FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='" + strDate + "'");
		}

		// a new entry on timer.aspx
		private static SiteClient Timer()
		{
			// Each new client brings a new session and an empty entry form.
			SiteClient client = new SiteClient(1);
			client.Get("timer.aspx");
			return client;
		}

		// saves the entry of the page with the date, times and description as a user types them
		private static SiteClient Save(SiteClient client, string strDate, string strStart, string strStop, string strDuration, string strDesc)
		{
			// Times are posted as typed, such as 9:00 and 1:30. The tests read them back as stored
			// HHmm strings.
			client.Post("txtDate", strDate, "txtStart", strStart, "txtStop", strStop, "txtDuration", strDuration, "txtDescription", strDesc, "cmdSave", "Save");
			return client;
		}

		private static string Entry(string strDesc, string strColumns)
		{
			// strColumns is an SQL expression, and strDesc goes into the literal as is, so callers
			// must double any apostrophe. The string cast is why callers wrap numbers in CAST.
			// When no row matches, ExecuteScalar gives null.
			return (string)SiteClient.Scalar("SELECT " + strColumns + " FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DESC]='" + strDesc + "'");
		}

		// the grid row (<tr>...</tr>) that holds the text
		private static string Row(string strHtml, string strText)
		{
			// The lazy match takes each tr only up to its own closing tag. The first row
			// containing the text wins, and null comes back when none does.
			foreach (Match m in Regex.Matches(strHtml, "<tr.*?</tr>", RegexOptions.Singleline))
				if (m.Value.Contains(strText)) return m.Value;
			return null;
		}

		private static string ErrorMsg(SiteClient client)
		{
			// Null when the page has no ErrorMsg field, empty when the save went through without
			// error.
			return SiteClient.FormFields(client.Html)["ErrorMsg"];
		}

		[Fact]
		public void ANewEntryWithStartAndStopAppearsInTheList()
		{
			Clear("20261102");
			SiteClient client = new SiteClient(1);
			client.Get("timerframe.htm");
			// The frame page loads the entry page and the list page into named frames. After a
			// save, the entry page reloads the list frame.
			Assert.Contains("name=\"timerFrame\" src=\"timer.aspx\"", client.Html);
			Assert.Contains("name=\"timerList\" src=\"timerlist.aspx\"", client.Html);

			client = Save(Timer(), "11/2/2026", "9:00", "10:30", "1:30", "Time test start stop");
			Assert.Equal("", ErrorMsg(client));
			Assert.Contains("parent.timerList.location='timerlist.aspx'", client.Html);

			client.Get(List);
			string strRow = Row(client.Html, "Time test start stop");
			Assert.NotNull(strRow);
			// Cells are matched between tags so that no value can match inside another one. The
			// stretch from 9:00 to 10:30 is listed as 1.50 hours.
			foreach (string strCell in new string[] {"11/02/2026", "Mobile App", "Testing", "09:00", "10:30", "1.50"})
				Assert.Contains(">" + strCell + "<", strRow);

			// an apostrophe is kept as typed
			Assert.Equal("", ErrorMsg(Save(Timer(), "11/2/2026", "11:00", "12:00", "1:00", "Time test John's")));
			// The SQL doubles the apostrophe to find the description exactly as typed.
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='20261102' AND [DESC]='Time test John''s'"));
		}

		[Fact]
		public void SavingPlacesADurationAfterTheLastStopOrAtTheDayStartAndKeepsOvertimeBillingAndCustomFields()
		{
			Clear("20261103");
			Clear("20261104");
			// only a duration: the empty day starts at the day start of the options (0800), the next after the last stop
			Assert.Equal("", ErrorMsg(Save(Timer(), "11/3/2026", "", "", "1:15", "Time test day start")));
			// Worked: 0800 plus 1:15 ends at 0915. The next entry starts there and ends 2:00
			// later, at 1115.
			Assert.Equal("0800-0915", Entry("Time test day start", "START + '-' + STOP"));
			Assert.Equal("", ErrorMsg(Save(Timer(), "11/3/2026", "", "", "2:00", "Time test after last stop")));
			Assert.Equal("0915-1115", Entry("Time test after last stop", "START + '-' + STOP"));

			// Website Redesign / Design, company overtime "Time and a Half" (2), not billed to the client (OTCOSTID 1)
			SiteClient client = Timer();
			// Setting __EVENTTARGET to the list raises its postback, which reloads the page's
			// lists for project 1 before anything is saved.
			client.Post("cboProject", "1", "__EVENTTARGET", "cboProject");
			// ckbCTC is posted as null, so it is left out of the form and ends up unticked.
			client.Post("cboComCO", "2", "ckbCTC", null, "__EVENTTARGET", "ckbCTC");
			Assert.Equal("", ErrorMsg(Save(client, "11/4/2026", "9:00", "10:00", "1:00", "Time test overtime")));
			Assert.Equal("2/1", Entry("Time test overtime", "CAST(OTRATEID AS varchar) + '/' + CAST(OTCOSTID AS varchar)"));

			// two custom fields: the template Location=Office and one more, applied on the custom fields tab
			client = Timer();
			// An image button's click is sent as its .x and .y coordinates; this one switches to
			// the custom fields tab.
			client.Post("cmdCustomField.x", "1", "cmdCustomField.y", "1");
			MatchCollection names = Regex.Matches(client.Html, "<input[^>]*name=\"(ctl\\d+)\"");
			Assert.Contains("value=\"Office\"", client.Html);
			// The last two ctl inputs are the blank name and value of a new field. The rest of the
			// page's fields are sent along with them.
			client.Post(names[names.Count - 2].Groups[1].Value, "Room", names[names.Count - 1].Groups[1].Value, "B12", "cmdSave", "Save");
			// Back to the general tab before the entry is saved.
			client.Post("cmdGeneral.x", "1", "cmdGeneral.y", "1");
			Assert.Equal("", ErrorMsg(Save(client, "11/4/2026", "10:00", "11:00", "1:00", "Time test custom")));
			string strID = Entry("Time test custom", "CAST(ID AS varchar(40))");
			// The new entry's ID must carry both the template field and the added one.
			Assert.Equal(2, SiteClient.Scalar("SELECT COUNT(*) FROM TEMPCUSTOM WHERE ID='" + strID + "' AND ((NAME='Location' AND VALUE='Office') OR (NAME='Room' AND VALUE='B12'))"));
		}

		[Fact]
		public void AProjectAssignedWithoutTasksCanBeChosen()
		{
			// A project with one assignment whose task is 0. Both rows are deleted in finally.
			SiteClient.Execute("INSERT INTO PROJECT (ID, NAME, TARGET) VALUES (90, 'Time test project', 0)");
			SiteClient.Execute("INSERT INTO ASSIGN (ID, EMPLOYEE, PROJECT, TASK, HOURS, ETC, PRORATE, EMPRATE, EMPCOST) VALUES (90, 1, 90, 0, 0, 0, 1, 75, 40)");
			try
			{
				SiteClient client = Timer();
				client.Post("cboProject", "90", "__EVENTTARGET", "cboProject");
				// With no tasks, the task list is left out of the form, so FormFields has no
				// cboTask.
				Assert.Null(SiteClient.FormFields(client.Html)["cboTask"]);
				Assert.Equal("-1", SiteClient.FormFields(client.Html)["cboComCO"]);
			}
			finally
			{
				SiteClient.Execute("DELETE FROM ASSIGN WHERE ID=90");
				SiteClient.Execute("DELETE FROM PROJECT WHERE ID=90");
			}
		}

		[Fact]
		public void AnOverlappingEntryIsRefused()
		{
			Clear("20261105");
			Assert.Equal("", ErrorMsg(Save(Timer(), "11/5/2026", "9:00", "10:30", "1:30", "Time test first")));
			SiteClient client = Save(Timer(), "11/5/2026", "10:00", "11:00", "1:00", "Time test overlap");
			Assert.Equal(" Timesheet Overlap!", ErrorMsg(client));
			// the same times, and times around the first entry
			Assert.Equal(" Timesheet Overlap!", ErrorMsg(Save(Timer(), "11/5/2026", "9:00", "10:30", "1:30", "Time test same")));
			Assert.Equal(" Timesheet Overlap!", ErrorMsg(Save(Timer(), "11/5/2026", "8:00", "11:00", "3:00", "Time test around")));
			// Only the first entry was stored; all three overlapping saves were refused.
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='20261105'"));
		}

		[Fact]
		public void EditingAnEntryChangesIt()
		{
			Clear("20261106");
			Save(Timer(), "11/6/2026", "9:00", "10:00", "1:00", "Time test to edit");
			string strID = Entry("Time test to edit", "CAST(ID AS varchar(40))");

			SiteClient client = new SiteClient(1);
			client.Get(List);
			// The list links each editable entry to timer.aspx by its ID, which reopens the entry
			// filled in.
			Assert.Contains("timer.aspx?id=" + strID, Row(client.Html, "Time test to edit"));
			client.Get("timer.aspx?id=" + strID);
			Assert.Equal("09:00", SiteClient.FormFields(client.Html)["txtStart"]);
			Assert.Equal("Time test to edit", SiteClient.FormFields(client.Html)["txtDescription"]);
			// Only the changed fields are posted and the rest come from the loaded page, so the
			// start stays 09:00. From 9:00 to 11:15 is 2.25 hours.
			client.Post("txtStop", "11:15", "txtDuration", "2:15", "txtDescription", "Time test edited", "cmdSave", "Save");
			Assert.Equal("", ErrorMsg(client));
			Assert.Equal("0900-1115", Entry("Time test edited", "START + '-' + STOP"));
			Assert.Equal(2.25, SiteClient.Scalar("SELECT TOTAL FROM TEMPTRANS WHERE ID='" + strID + "'"));

			// with only a duration, the only entry of the day starts again at the day start
			client.Get("timer.aspx?id=" + strID);
			// Start and stop are blanked. The entry is alone on its day, so it restarts at 0800,
			// and 3:00 from there ends at 1100.
			client.Post("txtStart", "", "txtStop", "", "txtDuration", "3:00", "txtDescription", "Time test John's edit", "cmdSave", "Save");
			Assert.Equal("", ErrorMsg(client));
			Assert.Equal("0800-1100", Entry("Time test John''s edit", "START + '-' + STOP"));
		}

		[Fact]
		public void DeletingTheTickedEntriesRemovesThemAndTheirCustomFields()
		{
			Clear("20261107");
			foreach (string strDesc in new string[] {"1", "2", "3"})
				SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('" + Guid.NewGuid() + "', '" + Guid.Empty + "', 1, 1, 1, '20261107', '0" + strDesc + "00', '0" + strDesc + "30', 0.5, 0, -1, 'Time test delete " + strDesc + "')");
			// Adds one custom field to each entry of the day.
			SiteClient.Execute("INSERT INTO TEMPCUSTOM SELECT ID, 'Room', 'B12' FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='20261107'");

			SiteClient client = new SiteClient(1);
			client.Get(List);
			// The first input of each row is its checkbox, and its generated name is read from the
			// page.
			string strBox1 = SiteClient.Attribute(Regex.Match(Row(client.Html, "Time test delete 1"), "<input[^>]*>").Value, "name");
			string strBox2 = SiteClient.Attribute(Regex.Match(Row(client.Html, "Time test delete 2"), "<input[^>]*>").Value, "name");
			// Ticking two boxes and raising the delete postback removes those two entries and
			// their fields, leaving entry 3 with its one field.
			client.Post(strBox1, "on", strBox2, "on", "__EVENTTARGET", "delete");
			Assert.Equal("", ErrorMsg(client));
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(*) FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='20261107'"));
			Assert.Equal(1, SiteClient.Scalar("SELECT COUNT(*) FROM TEMPCUSTOM WHERE ID IN (SELECT ID FROM TEMPTRANS WHERE EMPLOYEE=1 AND [DATE]='20261107')"));
			Assert.Equal("Time test delete 3", Entry("Time test delete 3", "[DESC]"));
		}

		[Fact]
		public void EntriesUnderReviewAndApprovedEntriesCannotBeEditedOrDeleted()
		{
			Clear("20261108");
			Guid guidSheet = Guid.NewGuid();
			SiteClient.Execute("DELETE FROM SHEET WHERE TITLE='Time test sheet'");
			// A sheet with status U for manager 3. Linking the entry to it puts the entry under
			// review.
			SiteClient.Execute("INSERT INTO SHEET VALUES ('" + guidSheet + "', 1, 3, 'U', 'Time test sheet', '')");
			SiteClient.Execute("INSERT INTO TEMPTRANS VALUES ('" + Guid.NewGuid() + "', '" + guidSheet + "', 1, 1, 1, '20261108', '0900', '1000', 1, 0, -1, 'Time test under review')");

			SiteClient client = new SiteClient(1);
			client.Get(List);
			string strRow = Row(client.Html, "Time test under review");
			Assert.Contains("sent.gif", strRow);
			Assert.DoesNotContain("timer.aspx?id=", strRow);
			Assert.DoesNotContain("type=\"checkbox\"", strRow);

			// the approved sample entry of 12/7/2026 (TRANS, int id) in John's period of the options
			client.Get("timerlist.aspx");
			strRow = Row(client.Html, "12/07/2026");
			Assert.Contains("approved.gif", strRow);
			Assert.DoesNotContain("timer.aspx?id=", strRow);
			Assert.DoesNotContain("type=\"checkbox\"", strRow);

			// no sheet under review left for the other tests
			Clear("20261108");
			SiteClient.Execute("DELETE FROM SHEET WHERE TITLE='Time test sheet'");
		}

		[Fact]
		public void TheCalendarWritesTheChosenDateIntoTheOpenersField()
		{
			// The calendar is opened without a session.
			SiteClient client = new SiteClient();
			client.Get("calendar.aspx");
			// Finds the postback link whose text is 15 and captures the control name and argument
			// exactly as the page wrote them.
			Match day = Regex.Match(client.Html, "__doPostBack\\('(Calendar1)','(\\d+)'\\)\"[^>]*>15<");
			client.Post("__EVENTTARGET", day.Groups[1].Value, "__EVENTARGUMENT", day.Groups[2].Value);
			// The calendar opens on the current month, so the chosen date is the 15th of that
			// month.
			DateTime dtChosen = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15);
			Assert.Contains("window.opener.document.getElementById('DateControl')", client.Html);
			Assert.Contains("window.opener.document.getElementById(obj.value).value = '" + dtChosen.ToString("M/d/yyyy") + "'", client.Html);
		}
	}
}
