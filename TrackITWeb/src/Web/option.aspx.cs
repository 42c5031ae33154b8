/*
 * Lets the current user view and change personal options: two date ranges, each with an include
 * checkbox, the day start time, the default view, detailed timing, and the password. On the first
 * request PrepareDisplay fills the controls from init.m_strucEmpPrefs, and postbacks keep the
 * user's edits. cmdSave_Click checks the inputs with ValidateAll, derives an offset and a length
 * in days for each range, and writes everything through Preference.UpdateOptions. Failures are
 * reported through the ErrorMsg hidden field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Privotia.TrackIT.TrackITComponent;
namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for option.
	/// </summary>
	public class option : System.Web.UI.Page
	{
		//Declare
		public initial init;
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
		protected System.Web.UI.WebControls.Button cmdSave;
		protected System.Web.UI.WebControls.DropDownList cboDEFView;
		protected System.Web.UI.WebControls.TextBox txtDayStart;
		protected System.Web.UI.WebControls.TextBox txtEDTo;
		protected System.Web.UI.WebControls.TextBox txtEDFrom;
		protected System.Web.UI.WebControls.CheckBox cbxE;
		protected System.Web.UI.WebControls.TextBox txtTDTo;
		protected System.Web.UI.WebControls.TextBox txtTDFrom;
		protected System.Web.UI.WebControls.CheckBox cbxT;
		protected System.Web.UI.WebControls.CheckBox ckbDetailed;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_calendar;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_custom_field;
		protected System.Web.UI.WebControls.TextBox txtPWD;
		protected System.Web.UI.WebControls.TextBox txtPWDConfirm;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;
		
		private enum CalendarType
		{
			TDFROM = 0,
			TDTO = 1,
			EDFROM = 2,
			EDTO = 3
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// init is rebuilt on every request, so changes made to it during a failed save do not
			// carry over to the next request.
			init = new initial(this);
			if (!IsPostBack)
				PrepareDisplay();
		}

		/// <summary>
		/// Selected options display
		/// </summary>
		private void PrepareDisplay()
		{
			optiongif.ImageUrl = "images/option_on.gif";
			
			txtTDFrom.Text	= init.m_strucEmpPrefs.TDFROM.ToShortDateString();
			txtTDTo.Text	= init.m_strucEmpPrefs.TDTO.ToShortDateString();
			txtDayStart.Text= CommonFunction.InsertColon(init.m_strucEmpPrefs.DAYSTART, true);
			txtEDFrom.Text	= init.m_strucEmpPrefs.EDFROM.ToShortDateString();
			txtEDTo.Text	= init.m_strucEmpPrefs.EDTO.ToShortDateString();
			// Item 3 of the default view list takes its text from the expense label in the
			// preferences, so the list needs at least four items.
			cboDEFView.Items[3].Text = init.m_strucPrefs.ITEEXP;
			// The stored password is decrypted into both password boxes, so the two start out
			// equal.
			txtPWD.Text	= Encryption.Decrypt(WebSession.GetPWDForUser(init.m_strUID));
			txtPWDConfirm.Text	= txtPWD.Text;
			// These flags are stored as the string T, and any other value leaves the box
			// unchecked.
			ckbDetailed.Checked	= init.m_strucEmpPrefs.DETTIM=="T";
			cbxT.Checked		= init.m_strucEmpPrefs.TDINC=="T";
			cbxE.Checked		= init.m_strucEmpPrefs.EDINC=="T";
			// The Save button first runs a client-side Validate(); if it returns false, the
			// onclick handler cancels the postback.
			cmdSave.Attributes.Add("onClick"," return Validate();");

			//Selected Default View
			foreach(System.Web.UI.WebControls.ListItem item in cboDEFView.Items)
			{
				if(item.Value == init.m_strucEmpPrefs.DEFVIEW)
				{
					// Clearing the selection first keeps only one item selected, since a
					// DropDownList with several selected items throws when rendered. If no value
					// matches DEFVIEW, the list keeps its default selection.
					cboDEFView.SelectedIndex = -1;
					item.Selected = true;
					break;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Validate All Inputs
		/// </summary>
		/// <returns>True if all inputs are valid; false oterwise</returns>
		private System.Boolean ValidateAll()
		{
			// All five text fields are parsed only to test that they are valid, and the parsed
			// values are thrown away. The day start must also parse as a DateTime, for example a
			// time such as 08:30. Any parse failure, or password entries that differ, returns
			// false.
			try
			{
				DateTime dt;
				dt = DateTime.Parse(txtTDFrom.Text);
				dt = DateTime.Parse(txtTDTo.Text);
				dt = DateTime.Parse(txtEDFrom.Text);
				dt = DateTime.Parse(txtEDTo.Text);
				dt = DateTime.Parse(txtDayStart.Text);
				if(txtPWD.Text != txtPWDConfirm.Text)
					return false;
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			// Invalid input stops the save with a message in ErrorMsg, and no preference is
			// changed.
			if(!ValidateAll())
			{
				ErrorMsg.Value = " Data Input Error, \n Please check! ";
				return;
			}

			try
			{
				DateTime dtFrom, dtTo;
				dtFrom = DateTime.Parse(txtTDFrom.Text);
				dtTo = DateTime.Parse(txtTDTo.Text);
				init.m_strucEmpPrefs.TDFROM = dtFrom;
				init.m_strucEmpPrefs.TDTO = dtTo;
				// The offset counts whole days from the range start to today, and the length
				// counts whole days from start to end. A range starting 9 days before today and
				// ending 14 days after its start gives an offset of 9 and a length of 14. A start
				// date in the future makes the offset negative.
				init.m_strucEmpPrefs.TDOFFSET= (DateTime.Today - dtFrom).Days;
				init.m_strucEmpPrefs.TDDAYS= (dtTo - dtFrom).Days;
				dtFrom = DateTime.Parse(txtEDFrom.Text);
				dtTo = DateTime.Parse(txtEDTo.Text);
				init.m_strucEmpPrefs.EDFROM = dtFrom;
				init.m_strucEmpPrefs.EDTO = dtTo;
				init.m_strucEmpPrefs.EDOFFSET= (DateTime.Today - dtFrom).Days;
				init.m_strucEmpPrefs.EDDAYS= (dtTo - dtFrom).Days;
				
				// The checkbox states and the default view go to UpdateOptions straight from the
				// controls. The day start text passes through CommonFunction.InsertColon with
				// false, where the display call passes true.
				Privotia.TrackIT.TrackITComponent.Preference.UpdateOptions(init.m_strUID,
						     init.m_strucEmpPrefs.TDFROM, init.m_strucEmpPrefs.TDDAYS, 
						     init.m_strucEmpPrefs.TDOFFSET, cbxT.Checked, 
						     init.m_strucEmpPrefs.EDFROM, init.m_strucEmpPrefs.EDDAYS, 
						     init.m_strucEmpPrefs.EDOFFSET, cbxE.Checked, 
						     CommonFunction.InsertColon(txtDayStart.Text, false), 
						     cboDEFView.SelectedItem.Value, ckbDetailed.Checked, txtPWD.Text);

			}
			catch(Exception)
			{
				// Any exception while saving is reported with a generic message. The values
				// already written to init above last only for this request.
				ErrorMsg.Value = " Save Option Error!";
				return;
			}
		}
	}
}
