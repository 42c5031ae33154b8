/*
 * Guards every page that creates it. The constructor redirects to the login page unless both
 * cookies are present, the session matches the user id, and the session has not expired. It then
 * stamps the access time and loads the general and employee preferences. LogOff deletes the
 * session row, expires both cookies and redirects to the login page.
 */
namespace Privotia.TrackIT.Web
{
	using System;
	using System.Web;
	using System.Web.UI;
	using Privotia.TrackIT;
	using Privotia.TrackIT.TrackITComponent;

	/// <summary>
	///		Checks the user's session on every page and loads the preferences the pages use.
	/// </summary>
	public class initial
	{
		public string m_strUID;
		public string m_strSession;
		public PREFS m_strucPrefs;
		public EMPPREFS m_strucEmpPrefs;

		private Page m_Page;

		public initial(Page page)
		{
			m_Page = page;
			HttpCookie cookieUID = page.Request.Cookies[CONSTANT.COOKIE_NAME_USER_ID];
			HttpCookie cookieSession = page.Request.Cookies[CONSTANT.COOKIE_NAME_SESSION_ID];

			// no live session: back to the login page
			if (cookieUID == null || cookieSession == null ||
				!WebSession.CheckSession(cookieUID.Value, cookieSession.Value) ||
				!WebSession.GetExpiry(cookieSession.Value))
			{
				// Redirect ends the request by default, so the lines below run only for a valid
				// session.
				page.Response.Redirect("login.aspx");
			}

			m_strUID = cookieUID.Value;
			m_strSession = cookieSession.Value;
			WebSession.UpdateSessionLastAccess(m_strSession);

			m_strucPrefs = Preference.GetPref();
			m_strucEmpPrefs = Preference.GetEmpPref(m_strUID);
		}

		public void LogOff()
		{
			WebSession.DeleteSession(m_strSession);
			foreach (string strName in new string[] {CONSTANT.COOKIE_NAME_USER_ID, CONSTANT.COOKIE_NAME_SESSION_ID})
			{
				HttpCookie cookie = new HttpCookie(strName, "");
				// A date in the past makes the browser drop the cookie.
				cookie.Expires = DateTime.Now.AddDays(-1);
				m_Page.Response.Cookies.Add(cookie);
			}
			m_Page.Response.Redirect("login.aspx");
		}
	}
}
