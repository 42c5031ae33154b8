/*
 * Signs a user in. The first load lists the available databases. The login click stores the chosen
 * database index in a DBINDEX cookie, validates the credentials, checks the software registration,
 * sets UserID and TWSESSION cookies and redirects to the user's default view. Any failure
 * redirects to error.aspx with the exception message, which that page displays.
 */
namespace Privotia.TrackIT.Web
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Collections;
	using Privotia.TrackIT;
	using Privotia.TrackIT.TrackITComponent;
	using System.Data.SqlClient;

	/// <summary>
	///		Summary description for Login.
	/// </summary>
	public class Login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList cboDatabase;
		protected System.Web.UI.WebControls.TextBox txtUID;
		protected System.Web.UI.WebControls.TextBox txtPWD;
		protected System.Web.UI.WebControls.ImageButton cmdLogin;
		protected System.Web.UI.HtmlControls.HtmlTable Table1;
		protected System.Web.UI.WebControls.Label lblError;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				cmdLogin.Attributes.Add("onClick", "ClearCookies();");

				// Items are added in the order returned, so the index stored in DBINDEX refers to
				// this order.
				ArrayList arlDBName = new ArrayList(TWDatabase.GetAllDatabaseName());
				for (int i=0; i< arlDBName.Count; i++)
					cboDatabase.Items.Add(arlDBName[i].ToString());

			}		
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdLogin.Click += new System.Web.UI.ImageClickEventHandler(this.cmdLogin_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void cmdLogin_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			try 
			{
				lblError.Visible = false;

				Response.Cookies.Clear();
				// The cookie is set before any of the database calls below.
				Response.Cookies.Add(new HttpCookie("DBINDEX", cboDatabase.SelectedIndex.ToString()));
				Request.Cookies.Set(Response.Cookies["DBINDEX"]); // TWDatabase reads it from the request; Mono does not copy response cookies there

				int iUID =  WebSession.ValidateUser(txtUID.Text, txtPWD.Text);
				string strUID = iUID.ToString();

				CRegisterApp objRegApp = new CRegisterApp();
				SqlConnection cn = TWDatabase.OpenDatabase();
				if (cn.State == ConnectionState.Closed)
					cn.Open();
				if (!objRegApp.VerifyRegistration(cn))
					throw new Exception("Software is expire.");

				Response.Cookies.Add(new HttpCookie("UserID", strUID));

				Guid guidSession = WebSession.CreateSession(strUID);
				string strSession = guidSession.ToString();			
				Response.Cookies.Add(new HttpCookie("TWSESSION", strSession));

				EMPPREFS  struEmpPrefs = Preference.GetEmpPref(strUID);
							
				// T and M both lead to the timer frame. Any other or empty value lands on
				// welcome.aspx.
				switch (struEmpPrefs.DEFVIEW)
				{
					case "T":					
					case "M":
						Response.Redirect("timerframe.htm");
						break;
					case "X":
						Response.Redirect("expenseframe.htm");
						break;
					case "B":
						Response.Redirect("bulktime.aspx");
						break;
					case "E":
						Response.Redirect("estimate.aspx");
						break;
					default:
						Response.Redirect("welcome.aspx");
						break;
				}
			
			}
			catch (Exception ex)
			{
				// Response.Redirect ends the response by throwing ThreadAbortException, so that
				// exception is let through here. Without this check, every successful redirect
				// above would be turned into an error redirect.
				if (ex.GetType().Name != "ThreadAbortException")
					Response.Redirect("error.aspx?err=" + ex.Message);
			}
		}			
	}
}
