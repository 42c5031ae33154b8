/*
 * A time-entry form that creates a new time record or edits the one named by the "id" query
 * string. On the first request it fills the project, task and two overtime-rate lists in that
 * order, because each list is filtered by the selections above it. It then sets the fields from
 * the stored record, or from today's date and the last-stop cookie. Custom fields travel between
 * postbacks as name/value lines in a hidden field: ListData turns them into textbox rows, and the
 * save handler on the custom-field tab turns them back into text. A save from the main tab
 * validates the form, writes the record through Trans, then stores the custom fields under the
 * same id.
 */
using System;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Privotia.TrackIT.TrackITComponent;

namespace Privotia.TrackIT.Web
{
	public class timer: System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Image homegif;
		protected System.Web.UI.WebControls.Image timergif;
		protected System.Web.UI.WebControls.Image bulktimegif;
		protected System.Web.UI.WebControls.Image expensegif;
		protected System.Web.UI.WebControls.Image estimategif;
		protected System.Web.UI.WebControls.Image reportgif;
		protected System.Web.UI.WebControls.Image submitgif;
		protected System.Web.UI.WebControls.Image optiongif;
		protected System.Web.UI.WebControls.Image helpgif;
		protected System.Web.UI.WebControls.ImageButton cmdLogout;
		protected System.Web.UI.WebControls.Image toplogobgif;
				
		protected System.Web.UI.WebControls.TextBox txtDate;
		protected System.Web.UI.WebControls.DropDownList cboProject;
		protected System.Web.UI.WebControls.DropDownList cboComCO;
		protected System.Web.UI.WebControls.TextBox txtStart;
		protected System.Web.UI.WebControls.DropDownList cboTask;
		protected System.Web.UI.WebControls.DropDownList cboCliCO;
		protected System.Web.UI.WebControls.TextBox txtStop;
		protected System.Web.UI.WebControls.TextBox txtDuration;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.TextBox lblIsTracking;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;

		/// <summary>
		/// Id of the record being edited, read from the query string on every load; empty means a
		/// new entry, and saving a new entry replaces it with a fresh GUID.
		/// </summary>
		private string m_strTimeID;
		protected System.Web.UI.WebControls.Image logoutgif;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_custom_field;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_calendar;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;

		protected System.Web.UI.WebControls.Panel PanelMain;
		protected System.Web.UI.WebControls.Table TableCustomFields;
		protected System.Web.UI.WebControls.Panel PanelCustomFields;
		protected System.Web.UI.WebControls.ImageButton cmdGeneral;
		protected System.Web.UI.WebControls.ImageButton cmdCustomField;
		protected System.Web.UI.WebControls.Button cmdSave;
		protected System.Web.UI.WebControls.CheckBox ckbCTC;
		/// <summary>
		/// Rebuilt on each load from this page; supplies the user id and the preference values used
		/// when filling lists and saving.
		/// </summary>
		public initial init;

		public struct TableOrder
		{
			public const int edit = 0;
			public const int date = 1;
			public const int project = 2;
			public const int task = 3;
			public const int start = 4;
			public const int stop = 5;
			public const int wage = 6;
			public const int cost = 7;
			public const int duration = 8;
			public const int description = 9;
			public const int Edit_button = 10;
			public const int delete =11;
			public const int ID = 12;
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

		///		<summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		///		</summary>
		private void InitializeComponent()
		{    
			this.cmdGeneral.Click += new ImageClickEventHandler(cmdGeneral_Click);
			this.cmdCustomField.Click += new ImageClickEventHandler(cmdCustomField_Click);
			this.cboProject.SelectedIndexChanged += new EventHandler(cboProject_SelectedIndexChanged);
			this.cboTask.SelectedIndexChanged += new EventHandler(cboTask_SelectedIndexChanged);
			this.ckbCTC.CheckedChanged += new EventHandler(ckbCTC_CheckedChanged);
			this.cmdSave.Click += new EventHandler(cmdSave_Click);
			this.Load += new EventHandler(Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			init = new initial(this);

			
			m_strTimeID = "";
			// A null id and an empty id both mean no id, so a bare "?id=" opens a blank new entry.
			if((Request.QueryString["id"] != null) && (Request.QueryString["id"] != ""))
			{	//provides id when user wants to edit this time
				m_strTimeID = Request.QueryString["id"];
			}

			// Runs on the first request only; on postbacks the controls keep the values posted by
			// the browser and held in view state.
			if (!IsPostBack)
			{
															
				PanelMain.Visible = true;
				PanelCustomFields.Visible = false;
				cmdGeneral.ImageUrl = "images/tabdata_on.gif";
				timergif.ImageUrl = "images/timer_on.gif";

				// PanelMain was made visible just above, so the save button gets its SaveLastTime
				// handler here.
				ArrangeClientSideEvent();
				if(m_strTimeID != "")
				{// edit this time

					ArrangeEdit(m_strTimeID);
				}
				else
				{//new time sheet

	
					// Fill ComboBox for project selection
					WebEditionUI.FillProjectAssignmentIntoCombo(cboProject,init.m_strUID);

					// Tasks depend on the selected project, so this must follow the project fill;
					// any list left without a selection is passed on as "-1".
					WebEditionUI.FillTaskAssignmentIntoCombo(cboTask,cboProject,init.m_strUID);

					WebEditionUI.FillASSIGNOTCbo(cboComCO, cboCliCO, init.m_strUID,cboProject.SelectedItem == null ? "-1" : cboProject.SelectedItem.Value, cboTask.SelectedItem == null ? "-1" : cboTask.SelectedItem.Value);
				
					txtDate.Text = System.DateTime.Today.ToShortDateString();
					txtDuration.Text = "0:00";

					// The cookie holds the stop time posted with the last save, so a new entry
					// starts where the previous one stopped.
					HttpCookie cookie = Request.Cookies[CONSTANT.TIMEVIEW_LASTTIMESTOP];

					if ((cookie != null) && (cookie.Value != ""))
					{
						txtStart.Text = cookie.Value;
					}
				}

			}

			//Do this to refresh custom field value after press "apply" button
			if(IsPostBack)
			{
				// Dynamically added rows are not restored from view state, so the custom-field
				// table is rebuilt on every postback before the click handlers read it.
				GetCustomFields();
			}
		}

		
		private void GetCustomFields()
		{
			// An empty value means nothing is loaded yet; once filled, the posted hidden value
			// wins over the stored fields.
			if(hidden_custom_field.Value == "")
			{
				//its a value like abc\ndef \n
				hidden_custom_field.Value = Preference.GetCustomFields(m_strTimeID,CONSTANT.CUSTOMFIELD_LINKTYPE_TIME);
			}
			ListData();
		}

		/// <summary>
		/// Copies the stored record into the form for each row the reader returns. The lists are
		/// refilled in dependency order and the stored id is selected in each. Each list's
		/// SelectedIndex is set to -1 before the matching item is marked, so only one item ends up
		/// selected.
		/// </summary>
		private void ArrangeEdit(string strGUID)
		{
			SqlConnection myConn	= TWDatabase.OpenDatabase();
			SqlDataReader myReader	= Trans.GetTempTransFromTransID(strGUID);
			bool bInsertColon = true; // do insert colon

			while (myReader.Read())
			{
				txtStart.Text		= myReader.IsDBNull(myReader.GetOrdinal("START")) ? "" : CommonFunction.InsertColon(myReader.GetString(myReader.GetOrdinal("START")),bInsertColon);
				txtStop.Text		= myReader.IsDBNull(myReader.GetOrdinal("STOP")) ? "" : CommonFunction.InsertColon(myReader.GetString(myReader.GetOrdinal("STOP")),bInsertColon);
				// TOTAL is a decimal hour count formatted to two places before DecToTime converts
				// it; for example, 1.5 is first passed on as "1.50".
				txtDuration.Text	= myReader.IsDBNull(myReader.GetOrdinal("TOTAL")) ? "" : 
					CommonFunction.DecToTime(myReader.GetDouble(myReader.GetOrdinal("TOTAL")).ToString("F2"), bInsertColon);
				txtDate.Text		= myReader.IsDBNull(myReader.GetOrdinal("DATE")) ? "" : myReader.GetDateTime(myReader.GetOrdinal("DATE")).ToShortDateString();

				txtDescription.Text= myReader.IsDBNull(myReader.GetOrdinal("DESC")) ? 
					"" : myReader.GetString(myReader.GetOrdinal("DESC"));

				// The client overtime box is left unchecked when OTCOSTID is null or 1; the client
				// rate list is enabled only while the box is checked.
				ckbCTC.Checked = (myReader.IsDBNull(myReader.GetOrdinal("OTCOSTID")) || (int)myReader["OTCOSTID"] == 1) ? false : true;
				cboCliCO.Enabled = ckbCTC.Checked;
   
				// Fill ComboBox for project selection

				WebEditionUI.FillProjectAssignmentIntoCombo(cboProject,init.m_strUID);
				
				foreach (ListItem item in cboProject.Items)
				{

					if(!myReader.IsDBNull(myReader.GetOrdinal("PROJECT")) && item.Value == myReader.GetInt32(myReader.GetOrdinal("PROJECT")).ToString())
					{
						cboProject.SelectedIndex = -1;
						item.Selected = true;
						WebEditionUI.FillTaskAssignmentIntoCombo(cboTask,cboProject,init.m_strUID);
						break;
					}
				}


				// The task list is refilled for whichever project is now selected, including when
				// no stored project matched.
				WebEditionUI.FillTaskAssignmentIntoCombo(cboTask,cboProject,init.m_strUID);

				foreach (ListItem item in cboTask.Items)
				{

					if(!myReader.IsDBNull(myReader.GetOrdinal("TASK")) && item.Value == myReader.GetInt32(myReader.GetOrdinal("TASK")).ToString())
					{
						cboTask.SelectedIndex = -1;
						item.Selected = true;
						break;
					}

				}


				// The overtime-rate lists depend on both project and task, so they are filled only
				// after both selections are made.
				WebEditionUI.FillASSIGNOTCbo(cboComCO, cboCliCO, init.m_strUID,cboProject.SelectedItem == null ? "-1" : cboProject.SelectedItem.Value, cboTask.SelectedItem == null ? "-1" : cboTask.SelectedItem.Value);
				
				foreach (ListItem item in cboComCO.Items)
				{

					if(!myReader.IsDBNull(myReader.GetOrdinal("OTRATEID")) && item.Value == myReader.GetInt32(myReader.GetOrdinal("OTRATEID")).ToString())
					{
						cboComCO.SelectedIndex = -1;
						item.Selected = true;
						break;
					}
				}
				
				foreach (ListItem item in cboCliCO.Items)
				{
					if(!myReader.IsDBNull(myReader.GetOrdinal("OTCOSTID")) && item.Value == myReader.GetInt32(myReader.GetOrdinal("OTCOSTID")).ToString())
					{
						cboCliCO.SelectedIndex = -1;
						item.Selected = true;
						break;
					}
				}
			}

			myReader.Close();
			myConn.Close();
		}
		
		/// <summary>
		/// Leaving the start or stop box recomputes the total in the browser, and leaving the
		/// duration box recomputes the stop time.
		/// </summary>
		private void ArrangeClientSideEvent()
		{
			txtStart.Attributes.Add("onBlur","CalculateTotal();");
			txtStop.Attributes.Add("onBlur","CalculateTotal();");
			txtDuration.Attributes.Add("onBlur","CalculateStop();");

			if(PanelMain.Visible)
			{
				cmdSave.Attributes.Add("onClick"," SaveLastTime();");
			}
		}
		/// <summary>
		/// Returns false as soon as any value fails DateTime.Parse. Start and stop are checked only
		/// when at least one of them is filled, and then both must parse. The duration is parsed as
		/// a time of day, so "1:30" passes, while "25:00" and "abc" fail.
		/// </summary>
		private bool ValidateAll()
		{
			try
			{
				DateTime.Parse(txtDate.Text);
				if(txtStart.Text != "" || txtStop.Text != "") // with neither, the duration is placed by Trans.CalculateStartStop
				{
					DateTime.Parse(txtStart.Text);
					DateTime.Parse(txtStop.Text);
				}
				DateTime.Parse(txtDuration.Text);

				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The save button has two roles. With the custom-field tab shown, it only gathers the
		/// table into the hidden field. With the main tab shown, it validates, adds or updates the
		/// record, and then saves the custom fields.
		/// </summary>
		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			
			if(!PanelMain.Visible)
			{
				//There is no meaning to save when PanelMain is not shown as the user can not
				//change the value on the panel
				if(TableCustomFields.Rows.Count == 1) 
				{

					return;
				}
								
				// The last row must hold both textboxes before the table is read through casts.
				if(TableCustomFields.Rows[TableCustomFields.Rows.Count -1].Cells[0].Controls.Count == 0
						     || TableCustomFields.Rows[TableCustomFields.Rows.Count -1].Cells[1].Controls.Count == 0)
				{

					return;

				}


				TextBox NewNameTextBox	= (TextBox) TableCustomFields.Rows[TableCustomFields.Rows.Count -1].Cells[0].Controls[0];
				
				string strContent = "", strFieldName = "", strFieldValue = "";
				// Each row contributes a name line and a value line, and rows where both are blank
				// are dropped; for example, rows ("a","1") and ("","") give "a\n1\n".
				foreach(TableRow row in TableCustomFields.Rows)
				{
					if(row.Cells[0].Controls.Count == 0)
					{
						continue;
					}

					strFieldName = ((TextBox) row.Cells[0].Controls[0]).Text.Trim();
					strFieldValue = ((TextBox) row.Cells[1].Controls[0]).Text.Trim();

					if(strFieldName == "" && strFieldValue == "")
					{
						continue;
					}

					strContent += strFieldName + "\n";
					strContent += strFieldValue + "\n";
				}
				
				hidden_custom_field.Value = strContent;

				// Appends a fresh blank row so another field can be typed after this apply.
				TableRow tr = new TableRow();
				NewNameTextBox = new TextBox();
				{
					TableCell tc = new TableCell();
					tc.Controls.Add(NewNameTextBox);
					tr.Cells.Add(tc);

					tc = new TableCell();
					NewNameTextBox = new TextBox();
					tc.Controls.Add(NewNameTextBox);
					tr.Cells.Add(tc);
				}

				TableCustomFields.Rows.Add(tr);

				// Only the hidden field changes here; the fields reach the database on a later
				// save from the main tab.
				return;
			}
			else if(!ValidateAll())
			{
				ErrorMsg.Value = " Input data format error!";
				return;
			}

			// The values are converted with the flag set to false, unlike the true used when
			// filling the form in ArrangeEdit.
			string strFinalTotal = CommonFunction.DecToTime(txtDuration.Text, false);

			string strFinalStart = txtStart.Text == "" ? "" : CommonFunction.InsertColon(txtStart.Text, false);
			string strFinalStop = txtStop.Text == "" ? "" : CommonFunction.InsertColon(txtStop.Text, false);

			try
			{
				if(m_strTimeID == null || m_strTimeID =="")
				{
					// Add Time
					m_strTimeID = Guid.NewGuid().ToString(); // the id its custom fields are saved under
					int iRes = Trans.AddTempTimeSheet(new Guid(m_strTimeID),
						   Guid.Empty, 
						   cboProject.SelectedItem.Value,
						   cboTask.SelectedItem.Value, 
						   init.m_strUID, 
						   DateTime.Parse(txtDate.Text), 
						   strFinalStart, 
						   strFinalStop,
						   strFinalTotal,
						   cboComCO.SelectedItem==null ? " -1" : cboComCO.SelectedItem.Value,
						   cboCliCO.SelectedItem==null ? " -1" : cboCliCO.SelectedItem.Value,
						   txtDescription.Text,
						   init.m_strucEmpPrefs.DAYSTART, ckbCTC.Checked);

					// On overlap the message is set but there is no return. The custom-field save
					// below is then skipped because ErrorMsg is no longer empty, while the
					// last-stop cookie is still written.
					if(iRes == CONSTANT.ERROR_TIMEENTRY_OVERLAPPED)
					{
						ErrorMsg.Value = " Timesheet Overlap!";
					}
					else if(iRes != CONSTANT.ERROR_NOERROR)
					{
						ErrorMsg.Value = " Adding Timesheet Error! Make sure your time is not overlap.";
						return;
					}
				}
				else
				{
					// Update Time
					int iRes = Trans.UpdateTimeSheet(new Guid(m_strTimeID),
						null, 
						cboProject.SelectedItem == null ? "-1" :cboProject.SelectedItem.Value, 
						cboTask.SelectedItem == null ? "-1" : cboTask.SelectedItem.Value, 
						init.m_strUID, 
						DateTime.Parse(txtDate.Text), 
						strFinalStart, 
						strFinalStop,
						strFinalTotal,
						cboComCO.SelectedItem==null ? "-1" : cboComCO.SelectedItem.Value,
						cboCliCO.SelectedItem==null ? "-1" : cboCliCO.SelectedItem.Value,
						txtDescription.Text,
						init.m_strucEmpPrefs.DAYSTART ,ckbCTC.Checked);

					if(iRes != CONSTANT.ERROR_NOERROR)
					{
						ErrorMsg.Value = " Updating Timesheet Error! Make sure your time is not overlap.";
						return;
					}

					// Runs only after a successful update, dropping the tracking cookie from the
					// response.
					Response.Cookies.Remove(CONSTANT.COOKIE_NAME_IS_TRACKING);
				}

				// Custom fields are written only when no earlier message was set, keyed by the new
				// or edited id.
				if((ErrorMsg.Value == "") && Trans.AddCustomInBulk(m_strTimeID,CONSTANT.CUSTOMFIELD_LINKTYPE_TIME,hidden_custom_field.Value) != CONSTANT.ERROR_NOERROR)
				{
					ErrorMsg.Value = " Can not save custom fields, error occurred.";

					return;
				}

				if(ErrorMsg.Value == "")
				{

					txtStart.Text = "";
					txtStop.Text = "";
					txtDuration.Text = "0:00";
					txtDate.Text = System.DateTime.Today.ToShortDateString();
					ckbCTC.Checked = true;
					cboCliCO.Enabled = true;
					// Reloads the entry frame and the list frame of the parent frameset, so the
					// new entry appears in the list.
					Response.Write(" <script>parent.timerFrame.location= 'timer.aspx';parent.timerList.location='timerlist.aspx' ; </script>");
				}

				// Stores the raw posted stop time; Page_Load reads this cookie to prefill the
				// start of the next new entry.
				HttpCookie oldcookie1 = Request.Cookies[CONSTANT.TIMEVIEW_LASTTIMESTOP];

				if(oldcookie1 == null)
				{
					Response.Cookies.Add(new HttpCookie(CONSTANT.TIMEVIEW_LASTTIMESTOP, Request.Form["txtStop"]));
				}
				else
				{
					Response.Cookies[CONSTANT.TIMEVIEW_LASTTIMESTOP].Value = Request.Form["txtStop"];
				}
			}
			catch(Exception exc)
			{
				// Appends the exception text, keeping any message already set by the steps above.
				ErrorMsg.Value = ErrorMsg.Value + exc.Message;
			}

		}


		/// <summary>
		/// A project change refills the tasks first and then the rate lists, which depend on the
		/// new task selection.
		/// </summary>
		private void cboProject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			WebEditionUI.FillTaskAssignmentIntoCombo(cboTask,cboProject,init.m_strUID);
			WebEditionUI.FillASSIGNOTCbo(cboComCO, cboCliCO, init.m_strUID,cboProject.SelectedItem.Value, cboTask.SelectedItem == null ? "-1" : cboTask.SelectedItem.Value);
		}

		private void cboTask_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			WebEditionUI.FillASSIGNOTCbo(cboComCO, cboCliCO, init.m_strUID,cboProject.SelectedItem.Value, cboTask.SelectedItem.Value);
		}
		
		public void ListData()
		{
			string[] rows = hidden_custom_field.Value.Split(Convert.ToChar("\n"));        
             
			if (hidden_custom_field.Value != "")
			{
                for (int I = 0;  I <= rows.Length - 2; I = I + 2) 
				{
					TableRow tr= new TableRow();
					TableCell tc = new TableCell();
					TextBox tb = new TextBox();
					tb.Text = rows[I];
					tc.Controls.Add(tb);

					tr.Cells.Add(tc);

					tb = new TextBox();

					tc = new TableCell();
					tb.Text = rows[I + 1];
					tc.Controls.Add(tb);

					tr.Cells.Add(tc);

					TableCustomFields.Rows.Add(tr);
				}
			}

			TableRow tr1= new TableRow();
			TableCell tc1 = new TableCell();
			TextBox tb1 = new TextBox();	
			tc1.Controls.Add(tb1);

			tr1.Cells.Add(tc1);

			tb1 = new TextBox();

			tc1 = new TableCell();
			tc1.Controls.Add(tb1);

			tr1.Cells.Add(tc1);

			TableCustomFields.Rows.Add(tr1);
		}


		/// <summary>
		/// Shows the custom-field tab and removes the client click handler, so SaveLastTime runs
		/// only when saving from the main tab.
		/// </summary>
		private void cmdCustomField_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			PanelCustomFields.Visible = true;
			PanelMain.Visible = false;

			cmdCustomField.ImageUrl = "images/tabcustomfields_on.gif";
			cmdGeneral.ImageUrl = "images/tabdata.gif";
			cmdSave.Attributes.Remove("onClick");

		}

		/// <summary>
		/// Returns to the main tab and restores the client SaveLastTime handler on the save button.
		/// </summary>
		private void cmdGeneral_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			PanelCustomFields.Visible = false;
			PanelMain.Visible = true;

			cmdCustomField.ImageUrl = "images/tabcustomfields.gif";
			cmdGeneral.ImageUrl = "images/tabdata_on.gif";
			cmdSave.Attributes.Add("onClick"," SaveLastTime();");
		}
		/// <summary>
		/// Keeps the client rate list usable only while the client overtime box is checked.
		/// </summary>
		private void ckbCTC_CheckedChanged(object sender, System.EventArgs e)
		{
			cboCliCO.Enabled = ckbCTC.Checked;
		}
	}
}
