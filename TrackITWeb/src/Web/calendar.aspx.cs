namespace Privotia.TrackIT.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for calendar.
	/// </summary>
	public class calendar : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputHidden CalendarDate;
		protected System.Web.UI.HtmlControls.HtmlInputHidden flag;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;
		protected System.Web.UI.WebControls.Calendar Calendar1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (IsPostBack)
			{	
				try
				{
					// A value that fails to parse, including an empty one, falls back to today
					// rather than throwing.
					Calendar1.SelectedDate = DateTime.Parse(CalendarDate.Value);
				}
				catch(Exception)
				{
					Calendar1.SelectedDate = DateTime.Today;
				}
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
			this.Calendar1.SelectionChanged += new System.EventHandler(this.Calendar1_SelectionChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Calendar1_SelectionChanged(object sender, System.EventArgs e)
		{
			// The short date follows the current culture, the same culture DateTime.Parse uses
			// when this value comes back on the next postback.
			CalendarDate.Value = Calendar1.SelectedDate.ToShortDateString();

			// Clears the opener's 'hidden_calendar', writes the date into the opener element whose
			// id is held in its 'DateControl', then closes this popup.
			Response.Write(" <script> \n\t\t\tvar obj = window.opener.document.getElementById('hidden_calendar'); \n\t\t\tif (obj!=null) obj.value = ''   \n\t\t\tobj = window.opener.document.getElementById('DateControl'); \n\t\t\tif (obj!=null) \n\t\t\t\twindow.opener.document.getElementById(obj.value).value = '" + CalendarDate.Value + "'; \t\twindow.close() ; \n\t </script> " );			
		}
	}
}
