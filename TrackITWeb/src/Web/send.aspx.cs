/*
 * Lets the current user submit a timesheet, an expense sheet or both for a date range to workflow,
 * then saves the chosen ranges as preferences and reloads the parent page's two list frames. On
 * first load the date boxes are filled from the stored preferences; on postback cmdSend_Click
 * validates the dates, submits each checked sheet and writes the preferences back. A timesheet
 * that fails the padded-hours check is not submitted, and its message goes into hidden_if_exceed.
 * A later postback whose event target is that field submits the timesheet without the check. Every
 * request rebuilds init before any handler reads it.
 */
namespace Privotia.TrackIT.Web
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Privotia.TrackIT.TrackITComponent;

	/// <summary>
	/// Summary description for send.
	/// </summary>
	public class send : System.Web.UI.Page
	{
		#region Designer Variables
		protected System.Web.UI.WebControls.Image homegif;
		protected System.Web.UI.WebControls.Image timergif;
		protected System.Web.UI.WebControls.Image bulktimegif;
		protected System.Web.UI.WebControls.Image expensegif;
		protected System.Web.UI.WebControls.Image estimategif;
		protected System.Web.UI.WebControls.Image reportgif;
		protected System.Web.UI.WebControls.Image submitgif;
		protected System.Web.UI.WebControls.Image optiongif;
		protected System.Web.UI.WebControls.Image helpgif;
		protected System.Web.UI.WebControls.Image toplogobgif;
		protected System.Web.UI.WebControls.Button cmdSend;
		protected System.Web.UI.WebControls.Button cmdGo;
		protected System.Web.UI.WebControls.CheckBox ckbT;
		protected System.Web.UI.WebControls.TextBox txtTimesheetTitle;
		protected System.Web.UI.WebControls.TextBox txtExpenseTitle;
		protected System.Web.UI.WebControls.TextBox txtTFrom;
		protected System.Web.UI.WebControls.TextBox txtTTo;
		protected System.Web.UI.WebControls.TextBox txtEFrom;
		protected System.Web.UI.WebControls.TextBox txtETo;
		protected System.Web.UI.WebControls.CheckBox ckbE;
		/// <summary>
		/// Carries an error text to the browser; cmdGo_Click and the catch in cmdSend_Click fill
		/// it.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;
		protected System.Web.UI.WebControls.Image logoutgif;
		protected System.Web.UI.WebControls.CheckBox ckbTAuto;
		protected System.Web.UI.WebControls.CheckBox ckbEAuto;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_calendar;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;
		/// <summary>
		/// Carries the padded-hours message out of cmdSend_Click. A postback naming this control as
		/// event target is handled by Page_Load, not by a button handler.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_if_exceed;
		#endregion

		/// <summary>
		/// Supplies the user id (m_strUID) and the preference record (m_strucEmpPrefs). It is set
		/// in both branches of Page_Load, so it exists before any event handler runs.
		/// </summary>
		public initial init;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(!Page.IsPostBack)
			{
				init = new initial(this);
				PrepareDisplay();
			}
			else//submit date exceed
			{
				init = new initial(this);
				// This path skips ValidateAll and CheckAccrue, submits only the timesheet and does
				// not update preferences.
				if (Request.Form["__EVENTTARGET"].ToLower() == "hidden_if_exceed")
				{
					// The field is cleared first so the message is not posted again with the next
					// form.
					hidden_if_exceed.Value = "";
					Submit sub = new Submit( );
					Guid sGuid = Guid.NewGuid();
					sub.SubmitTimeToWorkflow( Convert.ToInt32(init.m_strUID), DateTime.Parse(txtTFrom.Text), DateTime.Parse(txtTTo.Text), txtTimesheetTitle.Text, ref sGuid );
					FreshFrames();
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
			this.ckbT.CheckedChanged += new System.EventHandler(this.ckbT_CheckedChanged);
			this.ckbE.CheckedChanged += new System.EventHandler(this.ckbE_CheckedChanged);
			this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
			this.cmdGo.Click += new System.EventHandler(this.cmdGo_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		
		private void PrepareDisplay()
		{
			submitgif.ImageUrl = "images/submit_on.gif";
			// TSDINC and ESDINC equal to "T" mean automatic submit dates, shown by the two Auto
			// boxes.
			txtTFrom.Text = this.init.m_strucEmpPrefs.TDFROM.ToShortDateString();
			txtTTo.Text = this.init.m_strucEmpPrefs.TDTO.ToShortDateString();

			txtEFrom.Text = this.init.m_strucEmpPrefs.EDFROM.ToShortDateString();
			txtETo.Text = this.init.m_strucEmpPrefs.EDTO.ToShortDateString();

			ckbTAuto.Checked = (this.init.m_strucEmpPrefs.TSDINC == "T");
			ckbEAuto.Checked = (this.init.m_strucEmpPrefs.ESDINC == "T");

			// The Go button also reloads the frames on the client before posting back.
			cmdGo.Attributes.Add("onClick","freshframes();");
		}
		private void ckbT_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each timesheet input follows ckbT. ckbEAuto is also set again from ckbE, so toggling
			// the timesheet box does not leave it out of step.
			txtTFrom.Enabled = (ckbT.Checked == true)?true:false;
			txtTTo.Enabled = (ckbT.Checked == true)?true:false;
			txtTimesheetTitle.Enabled = (ckbT.Checked == true)?true:false;
			ckbTAuto.Enabled = (ckbT.Checked == true)?true:false;
			ckbEAuto.Enabled = (ckbE.Checked == true)?true:false;
		}

		private void ckbE_CheckedChanged(object sender, System.EventArgs e)
		{
			txtEFrom.Enabled = (ckbE.Checked == true)?true:false;
			txtETo.Enabled = (ckbE.Checked == true)?true:false;
			txtExpenseTitle.Enabled = (ckbE.Checked == true)?true:false;
			ckbEAuto.Enabled = (ckbE.Checked == true)?true:false;
		}

		/// <summary>
		/// Returns the first failing rule as a CONSTANT code, checking the timesheet range before
		/// the expense range. A checked range must have From strictly before To and From strictly
		/// before today, so a range that starts today fails. Any date that will not parse yields
		/// ERROR_SUBMIT_DATEFORMAT, and unchecked ranges are not examined.
		/// </summary>
		private int ValidateAll()
		{
			try
			{
				if(ckbT.Checked)
				{
					if(DateTime.Parse(txtTFrom.Text) >= DateTime.Parse(txtTTo.Text))
						return CONSTANT.ERROR_SUBMIT_DATE_TIME;
					if(DateTime.Parse(txtTFrom.Text) >= System.DateTime.Today)
						return CONSTANT.ERROR_SUBMIT_DATE_TIME;
				}
				if(ckbE.Checked)
				{
					if(DateTime.Parse(txtEFrom.Text) >= DateTime.Parse(txtETo.Text))
						return CONSTANT.ERROR_SUBMIT_DATE_EXPENSE;
					if(DateTime.Parse(txtEFrom.Text) >= System.DateTime.Today)
						return CONSTANT.ERROR_SUBMIT_DATE_EXPENSE;
				}
			}
			catch(Exception)
			{
				return CONSTANT.ERROR_SUBMIT_DATEFORMAT;
			}
			return CONSTANT.ERROR_NOERROR;
		}

		private void cmdGo_Click(object sender, System.EventArgs e)
		{
			// A valid form leaves ErrorMsg as it was; only a failing code sets a message.
			int res = ValidateAll();
			if(res == CONSTANT.ERROR_NOERROR)
				return;
			switch(res)
			{
				case CONSTANT.ERROR_SUBMIT_DATE_TIME:
					ErrorMsg.Value = " The Start Date must later than Stop date in Timesheet! ";
					break;
				case CONSTANT.ERROR_SUBMIT_DATE_EXPENSE:
					ErrorMsg.Value = " The Start Date must later than Stop date in Expense! ";
					break;
				default:
					ErrorMsg.Value = " Input date error ! ";
					break;
			}
		}
		private void SubmitExpense()
		{
			Submit sub = new Submit( );
			try
			{
				// A fresh GUID is passed by reference on every submit.
				Guid sGuid = Guid.NewGuid();

				sub.SubmitExpenseToWorkflow( Convert.ToInt32(init.m_strUID), DateTime.Parse(txtEFrom.Text),
					DateTime.Parse(txtETo.Text), txtExpenseTitle.Text, ref sGuid );
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Writes an inline script that points the parent's timesheetFrame and expensesheetFrame at
		/// their list pages, each filtered by its own From/To boxes.
		/// </summary>
		private void FreshFrames()
		{
			Response.Write("<script > ");
			Response.Write(" parent.timesheetFrame.location= 'timerlist.aspx?from=");
			Response.Write(QueryValue(txtTFrom.Text));
			Response.Write("&to=");
			Response.Write(QueryValue(txtTTo.Text)+"' ; ");
			Response.Write("  parent.expensesheetFrame.location = 'expenseList.aspx?from=");
			Response.Write(QueryValue(txtEFrom.Text));

			Response.Write("&to=");
			Response.Write(QueryValue(txtETo.Text));
			Response.Write("' ;");
			Response.Write ("</script> ");
		}
		/// <summary>
		/// The encoded value is placed inside a single-quoted script string. Apostrophes, which
		/// UrlEncode leaves as they are, become %27 so they cannot close that string; null becomes
		/// empty. For example, "3/1" becomes "3%2f1".
		/// </summary>
		private static string QueryValue(string value)
		{
			string encoded = HttpUtility.UrlEncode(value == null ? "" : value);
			return encoded.Replace("'", "%27");
		}
		private void cmdSend_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(ValidateAll() != CONSTANT.ERROR_NOERROR)
				{
					// Reuses cmdGo_Click only to set the ErrorMsg text for the failing code;
					// nothing is submitted.
					cmdGo_Click(sender, e);	// says what is wrong with the dates
					return;
				}
				// If SubmitTimesheet throws, the expense is not submitted and preferences are not
				// saved.
				if(ckbT.Checked)
				{
					SubmitTimesheet();
				}
				if(ckbE.Checked)
				{
					SubmitExpense();
				}

				//Update preference table
				DateTime submitFrom = DateTime.Parse(this.txtTFrom.Text);
				DateTime submitTo = DateTime.Parse(this.txtTTo.Text);
				init.m_strucEmpPrefs.TSDFROM = submitFrom;
				init.m_strucEmpPrefs.TSDTO = submitTo;
				// OFFSET is how many days back the range starts and DAYS is its length. For From
				// 3/1, To 3/8 and today 3/10, OFFSET is 9 and DAYS is 7.
				init.m_strucEmpPrefs.TSDOFFSET = (DateTime.Today - submitFrom).Days;
				init.m_strucEmpPrefs.TSDDAYS = (submitTo - submitFrom).Days;

				submitFrom = DateTime.Parse(this.txtEFrom.Text);
				submitTo = DateTime.Parse(this.txtETo.Text);

				init.m_strucEmpPrefs.ESDFROM = submitFrom;
				init.m_strucEmpPrefs.ESDTO = submitTo;
				init.m_strucEmpPrefs.ESDOFFSET = (DateTime.Today - submitFrom).Days;
				init.m_strucEmpPrefs.ESDDAYS = (submitTo -submitFrom).Days;

				Preference.UpdateSubmitDate(
					init.m_strUID, this.ckbTAuto.Checked, init.m_strucEmpPrefs.TSDFROM, init.m_strucEmpPrefs.TSDDAYS, init.m_strucEmpPrefs.TSDOFFSET,
					this.ckbEAuto.Checked, init.m_strucEmpPrefs.ESDFROM, init.m_strucEmpPrefs.ESDDAYS, init.m_strucEmpPrefs.ESDOFFSET );

				this.FreshFrames();
			}
			catch(Exception ex)
			{
				// Any exception with an inner exception is taken as the padded-hours case, like
				// the "Exceed!" wrapper thrown by SubmitTimesheet. Its outer message replaces the
				// text SubmitTimesheet stored in hidden_if_exceed. All other failures go to
				// ErrorMsg.
				if(ex.InnerException != null)//Exceed padded hours
				{
					hidden_if_exceed.Value = ex.Message;
				}
				else
					ErrorMsg.Value = ex.Message;
			}
		}
		private void SubmitTimesheet()
		{
			Submit sub = new Submit( );
			Guid sGuid = Guid.NewGuid();
			string errorMsg = "";

			//Check if exceed the padded hour
			try
			{
				// CheckAccrue returns null when the range is within the padded hours, and returns
				// a message otherwise.
				errorMsg = Submit.CheckAccrue( Convert.ToInt32(init.m_strUID),
					DateTime.Parse(txtTFrom.Text), DateTime.Parse(txtTTo.Text));
			}
			catch(Exception ex)
			{
				throw ex;
			}

			if(errorMsg != null)
			{
				try
				{
					this.hidden_if_exceed.Value = errorMsg;
					// The message is thrown and caught here only to become the inner exception of
					// "Exceed!", which is what cmdSend_Click tests for.
					throw new Exception(errorMsg);
				}
				catch(Exception ex)
				{
					throw new Exception("Exceed!",ex);
				}
			}

			try
			{
				sub.SubmitTimeToWorkflow( Convert.ToInt32(init.m_strUID), DateTime.Parse(txtTFrom.Text),
					DateTime.Parse(txtTTo.Text), txtTimesheetTitle.Text, ref sGuid );
			}
			catch(System.Exception ex)
			{
				throw ex;
			}
		}
	}
}
