namespace Privotia.TrackIT.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for error.
	/// </summary>
	public class error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Exception ex ;
			// Shows the message of the unhandled exception that led here, if any.
			if ((ex = Server.GetLastError()) != null)
			{
				Label1.Text += "\n" + ex.Message;
			}

			// Only the first query-string value is shown, whatever its key.
			if ( Request.QueryString.Count > 0 && Request.QueryString[0] != null)
			{
				Label1.Text += "\n" + Request.QueryString[0];	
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
