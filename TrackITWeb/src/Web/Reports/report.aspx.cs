/*
 * Lets the user pick a report date range and report type, and saves the range to the employee's
 * preferences. On the first load PrepareAll fills the dates and an auto checkbox from stored
 * preferences and adds configured item names to the report option labels. Each load also attaches
 * a client-side ValidateIt call to the Preview button. Clicking Preview validates the dates on the
 * server, then stores them with the checkbox state. Errors from both steps are passed back through
 * the ErrorMsg hidden field.
 */
using System;


using System.Web.UI;
using System.Web.UI.WebControls;

using Privotia.TrackIT.TrackITComponent;

namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for report.
	/// </summary>
	public class report : System.Web.UI.Page
	{
		/// <summary>
		/// ValidateAll returns one of these two codes, and cmdPreview_Click goes on only on
		/// SUCCESSFUL.
		/// </summary>
		private const int SUCCESSFUL = 1;
		private const int ERROR_CDE = -10000;

		private enum CalendarTarget
		{
			FROM = 1,
			TO = 2
		}
		private enum ReportName
		{
			TIMESHEET = 0,
			TOTAL_HOUR_PRO_TASK = 1,
			TOTAL_HOUR_TASK = 2,
			EXPENSE = 3,
			EXPENSE_PRO = 4,
			EXPENSE_CATE = 5
		}
		
		protected System.Web.UI.WebControls.Image homegif;
		protected System.Web.UI.WebControls.Image timergif;
		protected System.Web.UI.WebControls.Image bulktimegif;
		protected System.Web.UI.WebControls.Image expensegif;
		protected System.Web.UI.WebControls.Image estimategif;
		protected System.Web.UI.WebControls.Image reportgif;
		protected System.Web.UI.WebControls.Image submitgif;
		protected System.Web.UI.WebControls.Image optiongif;
		protected System.Web.UI.WebControls.Image helpgif;
		protected System.Web.UI.WebControls.Image logoutgif;
		protected System.Web.UI.WebControls.Image toplogobgif;
		protected System.Web.UI.WebControls.TextBox txtFrom;
		protected System.Web.UI.WebControls.TextBox txtTo;
		protected System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
		protected System.Web.UI.WebControls.Button cmdPreview;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_calendar;
		protected System.Web.UI.WebControls.CheckBox ckbAuto;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;

		public DateTime m_dtStart;
		public DateTime m_dtStop;

		public initial init;
		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);
			
			ClientHandler();
			// Running PrepareAll only on the first load keeps user edits on postback and stops the
			// label suffixes from being added again to item text already kept across postbacks.
			if(!IsPostBack)
			{
				PrepareAll();
			}
		}
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void PrepareAll()
		{
			reportgif.ImageUrl = "images/report_on.gif";
			txtFrom.Text = init.m_strucEmpPrefs.RDFROM.ToShortDateString();
			txtTo.Text = init.m_strucEmpPrefs.RDTO.ToShortDateString();
			// Relabels items 1 to 5 by adding text to what is already there, so the list needs at
			// least six items.
			RadioButtonList1.Items[1].Text = RadioButtonList1.Items[1].Text + init.m_strucPrefs.ITEPRO.ToLower() + " and " + init.m_strucPrefs.ITETAS.ToLower();
			RadioButtonList1.Items[2].Text = RadioButtonList1.Items[2].Text + init.m_strucPrefs.ITETAS.ToLower();
			RadioButtonList1.Items[3].Text = init.m_strucPrefs.ITEEXP + RadioButtonList1.Items[3].Text;
			RadioButtonList1.Items[4].Text = init.m_strucPrefs.ITEEXP + RadioButtonList1.Items[4].Text;
			RadioButtonList1.Items[5].Text = init.m_strucPrefs.ITEEXP + RadioButtonList1.Items[5].Text;
			
			// The stored flag counts as checked only when it equals "T".
			ckbAuto.Checked = init.m_strucEmpPrefs.RDINC == "T";
		}

		private void ClientHandler()
		{
			// If the client script returns false, the browser cancels the submit; ValidateAll
			// checks again on the server.
			cmdPreview.Attributes.Add("onClick", " return ValidateIt(); ");
		}

		private void cmdPreview_Click(object sender, System.EventArgs e)
		{
			// When validation fails, the message is already in ErrorMsg and nothing is saved.
			if(ValidateAll()!=SUCCESSFUL) return;
			try
			{
				SaveDateRange();
			}
			catch (Exception) 
			{
				// A save failure is reported through the same hidden field as validation errors.
				ErrorMsg.Value = "Update Report date error!";
			}
		}

		private int ValidateAll()
		{
			try
			{
				// An unparsable date throws, and the catch below puts that exception's message in
				// ErrorMsg.
				m_dtStart = DateTime.Parse(txtFrom.Text);
				m_dtStop = DateTime.Parse(txtTo.Text);
				// A start after the stop is rejected; equal dates pass.
				if(m_dtStart.CompareTo(m_dtStop)>0) throw new Exception("To date must later than from date!");
				// A start date later than today is rejected.
				if(m_dtStart > DateTime.Today) throw new Exception(" Your from date is previous to current date!");
			}
			catch(Exception e)
			{
				ErrorMsg.Value = e.Message;
				return ERROR_CDE;
			}
			return SUCCESSFUL;
		}
		
		private void SaveDateRange()
		{			
			// Stores the validated range together with the auto checkbox state for the current
			// user.
			Preference.UpdateReportDateRange(init.m_strUID, m_dtStart, m_dtStop, ckbAuto.Checked);
		}
	}
}
