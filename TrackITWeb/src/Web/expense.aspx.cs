/*
 * Serves a form for entering one expense or editing one already stored. Page_Load first builds the
 * session guard, then takes an expense id from the query string. On the first request it fills the
 * project and category lists, then either loads the stored expense through ArrangeEdit or sets the
 * date to today. On Save, cmdSave_Click runs ValidateAll, then adds a new expense under a fresh
 * GUID or updates the edited one, passing the sheet id that ArrangeEdit left in ViewState. A
 * successful save writes a script that reloads both the entry frame and the list frame of the
 * parent window.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Privotia.TrackIT.TrackITComponent;

namespace Privotia.TrackIT.Web
{
	public class expense: System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList cboProject;
		protected System.Web.UI.WebControls.DropDownList cboCategory;
		protected System.Web.UI.WebControls.TextBox txtDate;
		protected System.Web.UI.WebControls.TextBox txtPurOrd;
		protected System.Web.UI.WebControls.TextBox txtInvNum;
		protected System.Web.UI.WebControls.TextBox txtAmount;
		protected System.Web.UI.WebControls.TextBox txtMarkup;
		protected System.Web.UI.WebControls.TextBox txtFixed;
		protected System.Web.UI.WebControls.TextBox txtTax1;
		protected System.Web.UI.WebControls.TextBox txtTax2;
		protected System.Web.UI.WebControls.TextBox txtDescription;
		protected System.Web.UI.WebControls.CheckBox ckbReqRei;
		protected System.Web.UI.WebControls.CheckBox ckbBillable;
		protected System.Web.UI.WebControls.Button cmdSave;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_calendar;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;

		/// <summary>
		/// Empty means a new expense; otherwise it holds the raw id from the query string.
		/// Page_Load sets it again on every request, postbacks included, so cmdSave_Click sees the
		/// same value the form was loaded with.
		/// </summary>
		private string m_strExpenseID;
		/// <summary>
		/// Must be created before anything else in Page_Load: its constructor sends a user without
		/// a live session to the login page, and its m_strUID is the employee passed to every data
		/// call here.
		/// </summary>
		public initial init;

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
			this.cmdSave.Click += new EventHandler(cmdSave_Click);
			this.Load += new EventHandler(Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);

			m_strExpenseID = "";
			// A missing id and an empty id both count as a new expense.
			if((Request.QueryString["id"] != null) && (Request.QueryString["id"] != ""))
			{	//provides id when user wants to edit this expense
				m_strExpenseID = Request.QueryString["id"];
			}

			// Lists and fields are filled only on the first request, so a postback keeps what the
			// user selected and typed for cmdSave_Click to read.
			if (!IsPostBack)
			{
				// Fill ComboBoxes for project and category selection
				WebEditionUI.FillProjectAssignmentIntoCombo(cboProject,init.m_strUID);
				WebEditionUI.FillCategoryCombo(cboCategory);

				if(m_strExpenseID != "")
				{// edit this expense
					ArrangeEdit(m_strExpenseID);
				}
				else
				{//new expense
					// ToShortDateString follows the current culture, and ValidateAll parses the
					// text back with DateTime.Parse under the same culture.
					txtDate.Text = System.DateTime.Today.ToShortDateString();
				}
			}
		}

		private void ArrangeEdit(string strGUID)
		{
			// The reader yields rows only for an expense this user may edit. When it yields none,
			// every field keeps its initial empty value and no default date is set.
			SqlDataReader myReader	= Expenses.GetEditableExpenseByID(init.m_strUID, strGUID);

			while (myReader.Read())
			{
				// The sheet id has no control on the form, so it rides in ViewState to the save
				// postback, where UpdateExpense receives it. A null SHEET is stored as Guid.Empty.
				ViewState["SHEET"] = myReader.IsDBNull(myReader.GetOrdinal("SHEET")) ? Guid.Empty : myReader.GetGuid(myReader.GetOrdinal("SHEET"));
				txtDate.Text		= myReader.IsDBNull(myReader.GetOrdinal("DATE")) ? "" : myReader.GetDateTime(myReader.GetOrdinal("DATE")).ToShortDateString();
				txtPurOrd.Text		= myReader.IsDBNull(myReader.GetOrdinal("PURORD")) ? "" : myReader.GetString(myReader.GetOrdinal("PURORD"));
				txtInvNum.Text		= myReader.IsDBNull(myReader.GetOrdinal("INVNUM")) ? "" : myReader.GetString(myReader.GetOrdinal("INVNUM"));
				txtAmount.Text		= myReader.IsDBNull(myReader.GetOrdinal("AMOUNT")) ? "" : myReader.GetDouble(myReader.GetOrdinal("AMOUNT")).ToString();
				txtMarkup.Text		= myReader.IsDBNull(myReader.GetOrdinal("MARKUP")) ? "" : myReader.GetDouble(myReader.GetOrdinal("MARKUP")).ToString();
				txtFixed.Text		= myReader.IsDBNull(myReader.GetOrdinal("FIXED")) ? "" : myReader.GetDouble(myReader.GetOrdinal("FIXED")).ToString();
				txtTax1.Text		= myReader.IsDBNull(myReader.GetOrdinal("TAX1")) ? "" : myReader.GetDouble(myReader.GetOrdinal("TAX1")).ToString();
				txtTax2.Text		= myReader.IsDBNull(myReader.GetOrdinal("TAX2")) ? "" : myReader.GetDouble(myReader.GetOrdinal("TAX2")).ToString();
				txtDescription.Text	= myReader.IsDBNull(myReader.GetOrdinal("DESC")) ? "" : myReader.GetString(myReader.GetOrdinal("DESC"));
				// The flags are stored as strings. Only "T" ticks the box; null or any other value
				// leaves it unticked.
				ckbReqRei.Checked	= !myReader.IsDBNull(myReader.GetOrdinal("REQREI")) && myReader.GetString(myReader.GetOrdinal("REQREI")) == "T";
				ckbBillable.Checked	= !myReader.IsDBNull(myReader.GetOrdinal("BILLABLE")) && myReader.GetString(myReader.GetOrdinal("BILLABLE")) == "T";

				// The stored numeric id is compared as text with each item value. With a null
				// PROJECT or no matching item, the list keeps its default selection.
				foreach (ListItem item in cboProject.Items)
				{
					if(!myReader.IsDBNull(myReader.GetOrdinal("PROJECT")) && item.Value == myReader.GetInt32(myReader.GetOrdinal("PROJECT")).ToString())
					{
						// The old selection is cleared before the new item is marked, because a
						// DropDownList throws when more than one item is selected.
						cboProject.SelectedIndex = -1;
						item.Selected = true;
						break;
					}
				}

				foreach (ListItem item in cboCategory.Items)
				{
					if(!myReader.IsDBNull(myReader.GetOrdinal("GROUP")) && item.Value == myReader.GetInt32(myReader.GetOrdinal("GROUP")).ToString())
					{
						cboCategory.SelectedIndex = -1;
						item.Selected = true;
						break;
					}
				}
			}

			// The reader is closed only after every row has been read. Later rows would overwrite
			// the fields again.
			myReader.Close();
		}

		private bool ValidateAll()
		{
			try
			{
				DateTime.Parse(txtDate.Text);
				Convert.ToDouble(txtAmount.Text);
				foreach (TextBox txt in new TextBox[] {txtMarkup, txtFixed, txtTax1, txtTax2})
				{
					if(txt.Text != "")
						Convert.ToDouble(txt.Text);
				}

				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			if(!ValidateAll())
			{
				ErrorMsg.Value = " Input data format error!";
				return;
			}

			int iRes;
			// An empty id adds a row under a new GUID with Guid.Empty as its sheet. Otherwise the
			// id text is turned back into a Guid and that expense is updated. A list with no
			// selected item sends "-1" in place of its id.
			if(m_strExpenseID == "")
			{
				// Add Expense
				iRes = Expenses.AddTempExpense(Guid.NewGuid(), Guid.Empty,
					cboProject.SelectedItem == null ? "-1" : cboProject.SelectedItem.Value,
					init.m_strUID,
					cboCategory.SelectedItem == null ? "-1" : cboCategory.SelectedItem.Value,
					txtDate.Text, txtPurOrd.Text, txtInvNum.Text, txtAmount.Text, txtMarkup.Text,
					txtFixed.Text, txtTax1.Text, txtTax2.Text, txtDescription.Text,
					ckbReqRei.Checked, ckbBillable.Checked);
			}
			else
			{
				// Update Expense
				iRes = Expenses.UpdateExpense(new Guid(m_strExpenseID),
					ViewState["SHEET"] == null ? Guid.Empty : (Guid)ViewState["SHEET"],
					cboProject.SelectedItem == null ? "-1" : cboProject.SelectedItem.Value,
					init.m_strUID,
					cboCategory.SelectedItem == null ? "-1" : cboCategory.SelectedItem.Value,
					txtDate.Text, txtPurOrd.Text, txtInvNum.Text, txtAmount.Text, txtMarkup.Text,
					txtFixed.Text, txtTax1.Text, txtTax2.Text, txtDescription.Text,
					ckbReqRei.Checked, ckbBillable.Checked);
			}

			// Any result other than ERROR_NOERROR leaves the form as typed and reports the failure
			// through the hidden ErrorMsg field.
			if(iRes != CONSTANT.ERROR_NOERROR)
			{
				ErrorMsg.Value = " Saving Expense Error!";
				return;
			}

			// Reloading the parent frames clears the entry frame to a blank form and lets the list
			// frame show the saved expense.
			Response.Write(" <script>parent.expenseFrame.location= 'expense.aspx';parent.expenseList.location='expenseList.aspx' ; </script>");
		}
	}
}
