using System;
using Privotia.TrackIT.TrackITComponent;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// option.aspx: date ranges, day start, default view, detailed view and password, as Mary (employee 2),
	// whose sample EMPPREFS row and password are given back at the end of each test.
	public class OptionTests
	{
		private static void RestoreMary()
		{
			// Puts back employee 2's sample preferences and password after every test.
			SiteClient.Execute("UPDATE EMPPREFS SET TDFROM='20261207', TDDAYS=6, TDOFFSET=3, TDINC='F', EDFROM='20261207', EDDAYS=6, EDOFFSET=3, EDINC='F', DAYSTART='0800', DEFVIEW='W', DETTIM='T' WHERE EMPLOYEE=2");
			SiteClient.Execute("UPDATE EMPLOYEE SET PASSWORD='" + Encryption.Encrypt("mary1234") + "' WHERE ID=2");
		}

		private static object Pref(string strColumn)
		{
			return SiteClient.Scalar("SELECT " + strColumn + " FROM EMPPREFS WHERE EMPLOYEE=2");
		}

		private static SiteClient LogIn(string strPWD)
		{
			SiteClient client = new SiteClient();
			client.Get("login.aspx");
			client.Post("cboDatabase", "SampleCompany", "txtUID", "mary", "txtPWD", strPWD, "cmdLogin.x", "5", "cmdLogin.y", "5");
			return client;
		}

		[Fact]
		public void SavedOptionsAreKeptShownAgainAndUsedByTheTimeList()
		{
			try
			{
				SiteClient client = new SiteClient(2);
				client.Get("option.aspx");
				// A null value leaves the checkbox unposted, which reads as unticked and gives
				// DETTIM 'F'.
				client.Post("txtTDFrom", "12/14/2026", "txtTDTo", "12/20/2026", "txtDayStart", "08:30", "cboDEFView", "B", "ckbDetailed", null, "cmdSave", "Save");

				Assert.Equal(new DateTime(2026, 12, 14), Pref("TDFROM"));
				// TDDAYS is To minus From in days: six for a Monday-to-Sunday week.
				Assert.Equal(6, Pref("TDDAYS"));
				// Trimmed because the stored value may come back padded. The day start is stored
				// without its colon.
				Assert.Equal("0830", Pref("DAYSTART").ToString().Trim());
				Assert.Equal("B", Pref("DEFVIEW").ToString().Trim());
				Assert.Equal("F", Pref("DETTIM").ToString().Trim());
				// no password typed: the password stays
				Assert.Equal(Encryption.Encrypt("mary1234"), SiteClient.Scalar("SELECT PASSWORD FROM EMPLOYEE WHERE ID=2"));

				client.Get("option.aspx");
				Assert.Contains("value=\"12/14/2026\"", client.Html);
				Assert.Contains("value=\"12/20/2026\"", client.Html);
				Assert.Contains("value=\"08:30\"", client.Html);
				Assert.Contains("<option selected=\"selected\" value=\"B\">", client.Html);
				Assert.Null(SiteClient.FormFields(client.Html)["ckbDetailed"]);

				// the time list of that range, without the start, stop and overtime columns
				client.Get("timerlist.aspx");
				Assert.Contains("Hours Worked from 12/14/2026  to 12/20/2026", client.Html);
				Assert.Contains(">Hours</td>", client.Html);
				Assert.DoesNotContain(">Start</td>", client.Html);
				Assert.DoesNotContain(">Stop</td>", client.Html);
				Assert.DoesNotContain("overtime rate", client.Html);
			}
			finally
			{
				RestoreMary();
			}
		}

		[Fact]
		public void NewPasswordIsStoredEncryptedAndPassesTheCredentialCheck()
		{
			try
			{
				SiteClient client = new SiteClient(2);
				client.Get("option.aspx");
				client.Post("txtPWD", "mary5678", "txtPWDConfirm", "mary5678", "cmdSave", "Save");
				Assert.Equal(Encryption.Encrypt("mary5678"), SiteClient.Scalar("SELECT PASSWORD FROM EMPLOYEE WHERE ID=2"));

				// past the credential check, login stops at the registration check of the sample company
				Assert.Contains("Software is expire.", LogIn("mary5678").Html);
				Assert.Contains("The login credentials specified are invalid.", LogIn("mary1234").Html);
			}
			finally
			{
				RestoreMary();
			}
		}

		[Fact]
		public void TwoDifferentPasswordsOrADayStartThatIsNoTimeAreRefused()
		{
			try
			{
				SiteClient client = new SiteClient(2);
				client.Get("option.aspx");
				Assert.Contains("onclick=\" return Validate();\"", client.Html);
				client.Post("txtPWD", "mary5678", "txtPWDConfirm", "mary5679", "txtDayStart", "09:00", "cmdSave", "Save");
				// A mismatch refuses the whole form, including the valid day start.
				Assert.Equal(" Data Input Error, \n Please check! ", SiteClient.FormFields(client.Html)["ErrorMsg"]);

				client.Get("option.aspx");
				client.Post("txtDayStart", "8h30", "cboDEFView", "B", "cmdSave", "Save");
				Assert.Equal(" Data Input Error, \n Please check! ", SiteClient.FormFields(client.Html)["ErrorMsg"]);

				// None of the refused posts changed the stored values.
				Assert.Equal("0800", Pref("DAYSTART").ToString().Trim());
				Assert.Equal("W", Pref("DEFVIEW").ToString().Trim());
				Assert.Equal(Encryption.Encrypt("mary1234"), SiteClient.Scalar("SELECT PASSWORD FROM EMPLOYEE WHERE ID=2"));
			}
			finally
			{
				RestoreMary();
			}
		}
	}
}
