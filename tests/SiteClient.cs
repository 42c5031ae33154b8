using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Privotia.TrackIT.Tests
{
	// A user of the running site (./start.sh): opens pages behind the licence check with a SESSION row
	// and the DBINDEX, UserID and TWSESSION cookies, as login would have set them, and posts forms with
	// the fields the page gave.
	public class SiteClient
	{
		/// <summary>
		/// All tests share this site and one database, which is why test parallelization is turned
		/// off for the assembly.
		/// </summary>
		public const string Root = "http://127.0.0.1:8080/";
		public const string ConnectionString = "Data Source=127.0.0.1,1433;Initial Catalog=SampleCompany;user id=sa;password=trackit";

		public CookieContainer Cookies = new CookieContainer();
		public string Html = "";
		public Uri Address;

		/// <summary>
		/// No session: for pages that open without login.
		/// </summary>
		public SiteClient() {}

		public SiteClient(int iEmployee)
		{
			Guid guidSession = Guid.NewGuid();
			// The SESSION row, stamped now, and the three cookies stand in for a login.
			Execute("INSERT INTO SESSION (ID, EMPLOYEE, LASACC) VALUES ('" + guidSession + "', " + iEmployee + ", '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')");
			Cookies.Add(new Cookie("DBINDEX", "0", "/", "127.0.0.1"));
			Cookies.Add(new Cookie("UserID", iEmployee.ToString(), "/", "127.0.0.1"));
			Cookies.Add(new Cookie("TWSESSION", guidSession.ToString(), "/", "127.0.0.1"));
		}

		public static int Execute(string strSQL)
		{
			using (SqlConnection cn = new SqlConnection(ConnectionString))
			{
				cn.Open();
				// Each statement runs on its own connection and outside any transaction, so every
				// test must undo its own rows.
				return new SqlCommand(strSQL, cn).ExecuteNonQuery();
			}
		}

		public static object Scalar(string strSQL)
		{
			using (SqlConnection cn = new SqlConnection(ConnectionString))
			{
				cn.Open();
				// ExecuteScalar gives the first column of the first row, or null when there is no
				// row.
				return new SqlCommand(strSQL, cn).ExecuteScalar();
			}
		}

		// GET a page; Html and Address are those of the page it ends on
		public string Get(string strPage)
		{
			return Send(WebRequest.CreateHttp(new Uri(new Uri(Root), strPage)), null);
		}

		// POST the form of the page last opened: its hidden and filled fields, changed by the given ones
		public string Post(params string[] astrNameValue)
		{
			NameValueCollection fields = FormFields(Html);
			// Arguments come in name, value pairs; an odd count throws on i + 1.
			for (int i = 0; i < astrNameValue.Length; i += 2)
				fields[astrNameValue[i]] = astrNameValue[i + 1];
			StringBuilder sb = new StringBuilder();
			foreach (string strName in fields.AllKeys)
			{
				// A null value removes the field, which is how a checkbox the page gave as ticked
				// is unticked.
				if (fields[strName] == null) continue;
				sb.Append(sb.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(strName)).Append('=').Append(HttpUtility.UrlEncode(fields[strName]));
			}
			// Posts go to the address the last response ended on, after any redirect.
			HttpWebRequest request = WebRequest.CreateHttp(Address);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			return Send(request, Encoding.UTF8.GetBytes(sb.ToString()));
		}

		private string Send(HttpWebRequest request, byte[] abBody)
		{
			request.CookieContainer = Cookies;
			if (abBody != null)
				using (Stream s = request.GetRequestStream()) s.Write(abBody, 0, abBody.Length);
			HttpWebResponse response;
			try { response = (HttpWebResponse)request.GetResponse(); }
			catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				// Html and Address are set before the status check, so a failed page is still
				// there to inspect.
				Address = response.ResponseUri;
				Html = reader.ReadToEnd();
				if (response.StatusCode != HttpStatusCode.OK)
					throw new Exception(Address + " answered " + (int)response.StatusCode + ":\n" + Html);
				return Html;
			}
		}

		// the fields a browser would post: inputs with their values (checkboxes only when checked),
		// the selected option of each select, textareas; submit and image buttons are left out
		public static NameValueCollection FormFields(string strHtml)
		{
			NameValueCollection fields = new NameValueCollection();
			foreach (Match m in Regex.Matches(strHtml, "<input[^>]*>", RegexOptions.IgnoreCase))
			{
				string strType = Attribute(m.Value, "type") ?? "text";
				string strName = Attribute(m.Value, "name");
				if (strName == null || strType == "submit" || strType == "image" || strType == "button") continue;
				if ((strType == "checkbox" || strType == "radio") && !Regex.IsMatch(m.Value, @"\schecked", RegexOptions.IgnoreCase)) continue;
				// A ticked checkbox without a value posts "on", as browsers do.
				fields[strName] = Attribute(m.Value, "value") ?? (strType == "checkbox" ? "on" : "");
			}
			foreach (Match m in Regex.Matches(strHtml, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string strName = Attribute(m.Value, "name");
				MatchCollection options = Regex.Matches(m.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
				string strValue = null;
				// The first option is the default; an option marked selected replaces it, and the
				// last one marked wins.
				foreach (Match o in options)
					if (strValue == null || Regex.IsMatch(o.Value, @"\sselected", RegexOptions.IgnoreCase))
						strValue = Attribute(o.Value, "value");
				// A select without options posts nothing.
				if (strName != null && strValue != null) fields[strName] = strValue;
			}
			foreach (Match m in Regex.Matches(strHtml, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string strName = Attribute(m.Value, "name");
				if (strName != null) fields[strName] = HttpUtility.HtmlDecode(m.Groups[1].Value);
			}
			return fields;
		}

		// the name of the field whose id is given (Mono joins nested names with '$')
		public string NameOf(string strId)
		{
			// Only an id written in double quotes is found.
			Match m = Regex.Match(Html, "<[^>]*id=\"" + Regex.Escape(strId) + "\"[^>]*>", RegexOptions.IgnoreCase);
			return m.Success ? Attribute(m.Value, "name") : null;
		}

		public static string Attribute(string strTag, string strName)
		{
			// The value may be double-quoted, single-quoted or bare; the leading whitespace keeps
			// "name" from matching inside "data-name".
			Match m = Regex.Match(strTag, @"\s" + strName + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)'|([^\\s>]*))", RegexOptions.IgnoreCase);
			if (!m.Success) return null;
			return HttpUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
		}
	}
}
