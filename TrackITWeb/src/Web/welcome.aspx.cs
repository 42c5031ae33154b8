using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Privotia.TrackIT.TrackITComponent;
using Privotia.TrackIT.Web;

namespace Privotia.TrackIT.Web
{
	public class welcome : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.ImageButton cmdLogOff;
		public initial init;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every request, including postbacks, creating a fresh instance before control
			// events fire.
			init=new initial(this);
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdLogOff.Click += new System.Web.UI.ImageClickEventHandler(this.cmdLogOff_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void cmdLogOff_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Postback click events fire after Load in the page lifecycle, so init has already
			// been set by Page_Load here.
			init.LogOff();
		}
	}
}
