/*
 * Tests the login page, the error page, the welcome page and the session guard in initial, through
 * the running site. LogIn posts the login form as an image button click. The other tests start
 * from SiteClient's logged-in constructor and read the session cookie and the SESSION table to
 * check what log off, expiry and a wrong user id do.
 */
using System;
using Xunit;

namespace Privotia.TrackIT.Tests
{
	// login.aspx, error.aspx, welcome.aspx and the session check every page makes (initial).
	public class LoginTests
	{
		private static SiteClient LogIn(string strUID, string strPWD)
		{
			SiteClient client = new SiteClient();
			client.Get("login.aspx");
			// An image button posts its click position as .x and .y fields, which is how the page
			// sees the login button pressed.
			client.Post("cboDatabase", "SampleCompany", "txtUID", strUID, "txtPWD", strPWD, "cmdLogin.x", "5", "cmdLogin.y", "5");
			return client;
		}

		[Fact]
		public void LoginOnTheUnregisteredSampleCompanyEndsOnSoftwareIsExpire()
		{
			SiteClient client = new SiteClient();
			client.Get("login.aspx");
			Assert.Contains(">SampleCompany</option>", client.Html);
			Assert.Contains(">SecondCompany</option>", client.Html);

			client = LogIn("john", "john1234");
			Assert.EndsWith("/error.aspx", client.Address.AbsolutePath);
			Assert.Contains("Software is expire.", client.Html);
			// A refused login sets no session cookie.
			Assert.Null(client.Cookies.GetCookies(new Uri(SiteClient.Root))["TWSESSION"]);
		}

		[Fact]
		public void LoginGivesWrongCredentialsAndUnlicensedUsersTheirMessages()
		{
			SiteClient client = LogIn("john", "wrong");
			Assert.EndsWith("/error.aspx", client.Address.AbsolutePath);
			Assert.Contains("The login credentials specified are invalid.", client.Html);

			client = LogIn("peter", "peter1234");
			Assert.Contains("You have not been licensed to use Track-IT web edition.", client.Html);

			// opened with no message at all, the error page still answers
			client.Get("error.aspx");
		}

		[Fact]
		public void WelcomeShowsTheHomePageAndLogOffEndsTheSession()
		{
			SiteClient client = new SiteClient(1);
			string strSession = client.Cookies.GetCookies(new Uri(SiteClient.Root))["TWSESSION"].Value;
			client.Get("welcome.aspx");
			Assert.EndsWith("/welcome.aspx", client.Address.AbsolutePath);
			Assert.Contains("href=\"timerframe.htm\"", client.Html);

			client.Post("cmdLogOff.x", "3", "cmdLogOff.y", "3");
			Assert.EndsWith("/login.aspx", client.Address.AbsolutePath);
			// Log off deletes the session row as well as expiring the cookies.
			Assert.Equal(0, SiteClient.Scalar("SELECT COUNT(*) FROM SESSION WHERE ID = '" + strSession + "'"));
		}

		[Fact]
		public void PagesSendAUserWithoutALiveSessionToLogin()
		{
			SiteClient client = new SiteClient();
			client.Get("welcome.aspx");
			Assert.EndsWith("/login.aspx", client.Address.AbsolutePath);

			// a session last used longer ago than EXPIRY (1200 s in database.xml)
			client = new SiteClient(1);
			string strSession = client.Cookies.GetCookies(new Uri(SiteClient.Root))["TWSESSION"].Value;
			// Setting the last access 1300 seconds back, past the 1200-second expiry, makes the
			// session count as expired, so initial redirects to login.
			SiteClient.Execute("UPDATE SESSION SET LASACC = '" + DateTime.Now.AddSeconds(-1300).ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE ID = '" + strSession + "'");
			client.Get("welcome.aspx");
			Assert.EndsWith("/login.aspx", client.Address.AbsolutePath);

			// a live session of another employee
			client = new SiteClient(1);
			// Putting another employee's id in the user cookie breaks the user-to-session match
			// that CheckSession requires.
			client.Cookies.Add(new System.Net.Cookie("UserID", "2", "/", "127.0.0.1"));
			client.Get("welcome.aspx");
			Assert.EndsWith("/login.aspx", client.Address.AbsolutePath);
		}
	}
}
