/*
 * Shows one employee's time as a seven-day grid of project and task rows, where the user can edit
 * hours, add a new line from a footer row, mark rows for deletion, edit the detail of a single
 * cell, and save everything in one batch. The grid's text boxes and checkboxes are created in
 * code, so Page_Load rebuilds them through ListBulkTime on every request, before click handlers
 * run; this lets the posted values and FindControl lookups reach them. m_tbBulkTime is the shared
 * row source. Day hours are in columns 2–8. Description, custom fields, overtime rate id and
 * overtime cost id are at offsets 14, 21, 28 and 35 plus the day index. Clicking a day cell posts
 * its name and ids through hidden fields, and Page_Load uses them to fill the detail panel.
 * cmdSaveChanges_Click writes that detail back into the table and keeps the table in session.
 * cmdSave_Click turns the grid, the footer and the table into an update table for
 * Trans.UpdateBulkTime.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Privotia.TrackIT.TrackITComponent;


namespace Privotia.TrackIT.Web
{
	public partial class bulktime : System.Web.UI.Page
	{
		/// <summary>
		/// Created again in every Page_Load; it supplies the employee id (m_strUID) and the
		/// preference labels used across the page.
		/// </summary>
		public   initial init;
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


		/// <summary>
		/// Row source for the grid, indexed by position: 0–1 names, 2–8 day hours, 9 total, 12–13
		/// project and task ids, then 14+, 21+, 28+ and 35+ for the per-day detail columns.
		/// </summary>
		public DataTable m_tbBulkTime;
		/// <summary>
		/// Indexed by DateTime.Month - 1, so January maps to 0.
		/// </summary>
		public string[] MONTH = new string[]{"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
		/// <summary>
		/// Indexed by the DayOfWeek value, which numbers Sunday as 0.
		/// </summary>
		public string[] DAY = new string[]{"Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"};
		/// <summary>
		/// One flag per day column. A true flag makes that day a TextBox in the grid and footer and
		/// sends its value on save; a false flag renders a Label and marks the day non-editable in
		/// the update table.
		/// </summary>
		public bool[] m_bEditable = new bool[]{true,true,true,true,true,true,true};
		/// <summary>
		/// Filled by IfInputLine with the footer's nonzero values. A day left at 0 is skipped when
		/// PreparePrepareUpdate builds the new line.
		/// </summary>
		public double[] m_dInput = new double[7];

		/// <summary>
		/// Cell positions of a data row as ListBulkTime builds it: names, seven days, delete
		/// checkbox at 9, total at 10, and hidden project and task id cells at 11 and 12.
		/// </summary>
		public struct TableOrder
		{
			public const int PRONAME	= 0;
			public const int TASNAME	= 1;
			public const int day0	    = 2;
			public const int day1	    = 3;
			public const int day2	    = 4;
			public const int day3	    = 5;
			public const int day4	    = 6;
			public const int day5	    = 7;
			public const int day6	    = 8;
			public const int Delete	    = 9;
			public const int Total		= 10;
			public const int ProID		= 11;
			public const int TasID		= 12;

		}

		protected System.Web.UI.WebControls.Panel PanelMain;
		protected System.Web.UI.WebControls.TextBox txtDate;
		protected System.Web.UI.WebControls.Button cmdGo;
		protected System.Web.UI.WebControls.Table tbMain;
		protected System.Web.UI.WebControls.Table tbFooter;
		protected System.Web.UI.WebControls.Button cmdSave;
		protected System.Web.UI.WebControls.TextBox txtDesc;
		protected System.Web.UI.WebControls.DropDownList cboOTRATE;
		protected System.Web.UI.WebControls.DropDownList cboOTCOST;
		protected System.Web.UI.WebControls.Table TableCustomFields;
		protected System.Web.UI.WebControls.Button cmdSaveChanges;
		protected System.Web.UI.HtmlControls.HtmlTable Append;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;

		protected System.Web.UI.HtmlControls.HtmlInputHidden hidden_calendar;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateControl;
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtCustomFields;
		protected System.Web.UI.HtmlControls.HtmlInputHidden TextboxName;
		protected System.Web.UI.HtmlControls.HtmlInputHidden TextboxParam;
		protected System.Web.UI.WebControls.DropDownList cboProject;
		protected System.Web.UI.WebControls.DropDownList cboTask;
		protected System.Web.UI.WebControls.ImageButton cmdGeneral;
		protected System.Web.UI.WebControls.ImageButton cmdCustomField;
		protected System.Web.UI.WebControls.Panel PanelGeneral;
		protected System.Web.UI.WebControls.Panel PanelCustom;

		public string m_strFocusID;  


		private enum RowOrColumn
		{
			row,
			column
		}

		/// <summary>
		/// Control names have the form prefix_row_col. For example, "txtDay_3_5" gives row 3 and
		/// column 5, and "txtDayInput_2_2" gives 2 for both. A name with too few parts, or a part
		/// that isn't numeric, yields -1.
		/// </summary>
		private int GetNumFromName(string strName, RowOrColumn rorc)
		{
			try
			{
				if (rorc == RowOrColumn.column)
					return Convert.ToInt32(strName.Split('_')[2]);
				else if(rorc == RowOrColumn.row)
					return Convert.ToInt32(strName.Split('_')[1]);
				else
					return -1;
			}
			catch (Exception ex)
			{
				return -1;
			}
		}

		/// <summary>
		/// Reads the editable footer text boxes, which sit in cells 2–8 of footer row 0. It returns
		/// true if at least one of them holds a nonzero number. If any box fails to parse, it
		/// returns false at once, even when an earlier day already had input.
		/// </summary>
		private bool IfInputLine()
		{
			bool bIfInput = false;

			for(int i = 0; i < 7; i++)
				if(m_bEditable[i])
				{
					double dValue = 0;
					try
					{
						dValue = Convert.ToDouble(((TextBox)tbFooter.Rows[0].Cells[2+i].Controls[0]).Text);
                        if (dValue != 0)
                        {
                            // Zero days are not stored, so m_dInput keeps 0 there and
                            // PrepareUpdate leaves those days out of the new line.
                            m_dInput[i] = dValue;
                            bIfInput = true;
                        }
					}
					catch(Exception ex)
					{
						return false;
					}
					
				}
			return bIfInput; 

		}

		/// <summary>
		/// Runs only on the first load. It hides the detail tabs, panels and save-changes button
		/// until a day cell is clicked; Page_Load shows them again on that postback.
		/// </summary>
		private void PrepareDisplay()
		{
			bulktimegif.ImageUrl = "images/bulktime_on.gif";

			cmdGeneral.ImageUrl = "images/tabdata_on.gif";
			cmdCustomField.Visible = false;
			cmdGeneral.Visible = false;
			cmdSaveChanges.Visible = false;
			PanelGeneral.Visible = false;
			PanelCustom.Visible = false;
		}

		/// <summary>
		/// Adds three header rows to tbMain: weekday names, then project and task labels with
		/// "Month. day" dates, then years. Data rows therefore start at row index 3, which
		/// PrepareUpdate relies on. Each date is txtDate plus 0–6 days. For example, a start of Dec
		/// 29 labels "Dec. 29" through "Jan. 4", and the year row shows both years.
		/// </summary>
		private void MakeTableTitle()
		{
			System.Web.UI.WebControls.TableRow row;
			System.Web.UI.WebControls.TableCell cell;


			row = new System.Web.UI.WebControls.TableRow();
			row.BackColor = Color.FromArgb(0x435E99);
			row.ForeColor = Color.White;
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("18%");
			cell.Text = "";
			row.Cells.Add(cell);
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("15%");
			cell.Text = "";
			row.Cells.Add(cell);

			DateTime dtStart;
			try
			{
				dtStart = DateTime.Parse(this.txtDate.Text);
			}
			catch(Exception)
			{
				// not a date: the week of today, as GetBulkTime falls back to
				this.txtDate.Text = DateTime.Today.ToShortDateString();
				// The text box is reset as well, so the later parse in ListBulkTime reads a valid
				// date.
				dtStart = DateTime.Today;
			}

			for(int i = 0; i < 7; i++)
			{
				cell = new System.Web.UI.WebControls.TableCell();
				cell.Width = new Unit("8%");
				cell.HorizontalAlign = HorizontalAlign.Center;
				// The weekday is worked out per column rather than fixed, so the grid can begin on
				// any day of the week.
				cell.Text = DAY[(int)dtStart.AddDays(i).DayOfWeek];
				row.Cells.Add(cell);
			}
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("8%");
			cell.Text = "";
			row.Cells.Add(cell);
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("8%");
			cell.Text = "";
			row.Cells.Add(cell);

			this.tbMain.Rows.Add(row);
			
			
			row = new System.Web.UI.WebControls.TableRow();
			row.BackColor = Color.FromArgb(0x435E99);
			row.ForeColor = Color.White;
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("18%");
			cell.Text = init.m_strucPrefs.ITEPRO;//"Project";
			row.Cells.Add(cell);
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("15%");
			cell.Text = init.m_strucPrefs.ITETAS; //"Task";
			row.Cells.Add(cell);

			for(int i = 0; i < 7; i++)
			{
				cell = new System.Web.UI.WebControls.TableCell();
				cell.Width = new Unit("8%");
				cell.HorizontalAlign = HorizontalAlign.Center;
				cell.Text = MONTH[dtStart.AddDays(i).Month-1] + ". " + dtStart.AddDays(i).Day.ToString();     
				row.Cells.Add(cell);
			}
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("8%");
			cell.HorizontalAlign = HorizontalAlign.Center;
			cell.Text = "Delete";
			row.Cells.Add(cell);

			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("8%");
			cell.HorizontalAlign = HorizontalAlign.Center;
			cell.Text = "Total";
			row.Cells.Add(cell);

			this.tbMain.Rows.Add(row);

			row = new System.Web.UI.WebControls.TableRow();
			row.BackColor = Color.FromArgb(0x435E99);
			row.ForeColor = Color.White;
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("18%");
			cell.Text = ""; 
			row.Cells.Add(cell);
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("15%");
			cell.Text = "";
			row.Cells.Add(cell);

			for(int i = 0; i < 7; i++)
			{
				cell = new System.Web.UI.WebControls.TableCell();
				cell.Width = new Unit("8%");
				cell.HorizontalAlign = HorizontalAlign.Center;
				cell.Text = dtStart.AddDays(i).Year.ToString();
				row.Cells.Add(cell);
			}
			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("8%");
			cell.Text = "";
			row.Cells.Add(cell);

			cell = new System.Web.UI.WebControls.TableCell();
			cell.Width = new Unit("8%");
			cell.Text = "";
			row.Cells.Add(cell);

			this.tbMain.Rows.Add(row);
		}

		/// <summary>
		/// Drops the session copy of the table before rebuilding, so the grid for the newly entered
		/// week doesn't reuse edits held from the previous week.
		/// </summary>
		private void cmdGo_Click(object sender, System.EventArgs e)
		{
			if(Session["BulkTimeTable"] != null)
			{
				Session.Remove("BulkTimeTable");
			}

			ListBulkTime();
		}

		private void cboProject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Refills the task list for the newly chosen project, so the footer line can only pair
			// a project with tasks that the employee is assigned to.
			WebEditionUI.FillTaskAssignmentIntoCombo(cboTask, cboProject, init.m_strUID);
		}
		/// <summary>
		/// Checks that every TextBox, in both the grid and the footer, holds a parseable number. An
		/// empty box fails too. Cells whose first control is a checkbox or a label are skipped. The
		/// method returns false on the first failure.
		/// </summary>
		private bool ValidateAll()
		{
			try
			{
				foreach(System.Web.UI.WebControls.TableRow myRow in tbMain.Rows)
				{
					foreach(System.Web.UI.WebControls.TableCell cell in myRow.Cells)
					{
						if(cell.Controls.Count != 0)
							if(cell.Controls[0].GetType().Name == "TextBox")
								double.Parse(((TextBox)cell.Controls[0]).Text);
					}
				} 
				foreach(System.Web.UI.WebControls.TableRow footer_row in tbFooter.Rows)
				{
					foreach(System.Web.UI.WebControls.TableCell cell in footer_row.Cells)
					{
						if(cell.Controls.Count != 0)
							if(cell.Controls[0].GetType().Name == "TextBox")
								double.Parse(((TextBox)cell.Controls[0]).Text);
					}
				}
			}
			catch(Exception ex)
			{ 
				return false;
			}

			return true;
		}

		/// <summary>
		/// Requests the seven days from txtDate through txtDate + 6 days, inclusive.
		/// </summary>
		private DataTable GetBulkTime()
		{
			try
			{
				DateTime dtStart = DateTime.Parse(this.txtDate.Text);
				DateTime dtEnd = dtStart + new TimeSpan(6,0,0,0,0);
				return Trans.GetBulkTimesheetRS(init.m_strUID, dtStart, dtEnd);
			}
			catch(Exception ex)
			{
				// If the text already reads today and the call still fails, the exception goes up,
				// so there is at most one retry.
				if(this.txtDate.Text == DateTime.Today.ToShortDateString())
					throw;	// not the date: today's week would fail the same way
				// Any other failure resets the date to today and tries once more with that week.
				this.txtDate.Text = DateTime.Today.ToShortDateString();
				return GetBulkTime();
			}
		}

		/// <summary>
		/// This handler and the next one switch between the data panel and the custom-fields panel,
		/// and swap the tab images so the active tab shows its "_on" image.
		/// </summary>
		private void cmdGeneral_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			this.PanelCustom.Visible = false;
			this.PanelGeneral.Visible = true;
			this.cmdCustomField.ImageUrl = "images/tabcustomfields.gif";
			this.cmdGeneral.ImageUrl = "images/tabdata_on.gif";

		}

		private void cmdCustomField_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			this.PanelCustom.Visible = true;		
			this.PanelGeneral.Visible = false;	
			this.cmdCustomField.ImageUrl = "images/tabcustomfields_on.gif";
			this.cmdGeneral.ImageUrl = "images/tabdata.gif";
		}

		DataTable ChooseTable()
		{
			return null ;
		}
	
		/// <summary>
		/// Rebuilds the whole grid from m_tbBulkTime and resets the footer inputs to 0.00. It runs
		/// on every request, so the control IDs it assigns (txtDay_row_day, delete_row,
		/// txtDayInput_day_day) must stay the same between requests. Otherwise posted values and
		/// FindControl would not match.
		/// </summary>
		private void ListBulkTime()
		{
			tbMain.Rows.Clear();
			MakeTableTitle();
			// The date is parsed after MakeTableTitle, which has already replaced an invalid date
			// with today.
			DateTime dtStart = DateTime.Parse(this.txtDate.Text);
			MakeDisplayTable();

			System.Web.UI.WebControls.TableRow MyRow;
			System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();

			// m_tbBulkTime is dereferenced here, so the call above must have left it set.
			for(int i = 0; i < m_tbBulkTime.Rows.Count; i++)
			{
				MyRow = new System.Web.UI.WebControls.TableRow();
				cell = new System.Web.UI.WebControls.TableCell();

				object[] objAy = m_tbBulkTime.Rows[i].ItemArray;

				cell.Text = objAy[0]==null?"?":objAy[0].ToString();
				MyRow.Cells.Add(cell);
				cell = new System.Web.UI.WebControls.TableCell();
				cell.Text = objAy[1]==null?"?":objAy[1].ToString();
				MyRow.Cells.Add(cell);
				for(int j=0;j<7;j++)
				{
					if(this.m_bEditable[j])
					{
						TextBox input = new TextBox();
						input.Attributes.Add("size", "5");
						input.ID = "txtDay_" + i.ToString() + "_" + j.ToString();
						input.Text = objAy[2+j]==null?"0.00":((double)objAy[2+j]).ToString("F2");

						// The per-day detail is carried as attributes taken from the 14/21/28/35
						// offset columns, and project and task ids come from columns 12 and 13.
						input.Attributes.Add("DESC", objAy[14+j].ToString());
						input.Attributes.Add("CF", objAy[21+j].ToString()); // Get the Custom fields
						
						input.Attributes.Add("OTRATEID",objAy[28+j].ToString());
						input.Attributes.Add("OTCOSTID",objAy[35+j].ToString());

						input.Attributes.Add("PID",objAy[12].ToString());
						input.Attributes.Add("TID",objAy[13].ToString());						
						// ActDate is this column's calendar day, the start date plus the day
						// index.
						input.Attributes.Add("ActDate", dtStart.AddDays(j).ToShortDateString());

						// Create the postback AREA !!

						input.Attributes.Add("onclick", "PostBack('" + input.UniqueID + "','" + input.Attributes["PID"] + "\t" + input.Attributes["TID"] + "\t" + input.Attributes["ActDate"] + "');");


						// Each editable cell holds only this TextBox, at Controls[0].
						// PrepareUpdate reads it from there.
						cell = new System.Web.UI.WebControls.TableCell();
						cell.Controls.Add(input);
						cell.HorizontalAlign = HorizontalAlign.Center;
						MyRow.Cells.Add(cell);
					}
					else
					{

						Label lbl = new Label();
						lbl.Text = objAy[2+j]==null?"0.00":((double)objAy[2+j]).ToString("F2");
						
						cell = new System.Web.UI.WebControls.TableCell();
						cell.Controls.Add(lbl);
						cell.HorizontalAlign = HorizontalAlign.Center;
						MyRow.Cells.Add(cell);
					}


				}
				
				cell = new System.Web.UI.WebControls.TableCell();

				CheckBox delCheckBox = new CheckBox();
				// A checkbox posts a form field only when it is checked. Page_Load uses that to
				// tell which rows were marked.
				delCheckBox.ID = "delete_" + i.ToString();
				cell.Controls.Add(delCheckBox);
				cell.HorizontalAlign = HorizontalAlign.Center;
				MyRow.Cells.Add(cell);


				cell = new System.Web.UI.WebControls.TableCell();

				cell.HorizontalAlign = HorizontalAlign.Right;
				// The total comes from column 9 of the source table and is not summed from the day
				// boxes.
				cell.Text = objAy[9]==null?"0.00":((double)objAy[9]).ToString("F2");
				MyRow.Cells.Add(cell);

				cell = new System.Web.UI.WebControls.TableCell();
				// This cell and the next one are hidden and keep the project and task ids at
				// positions 11 and 12.
				cell.Text = objAy[12]==null?"0":objAy[12].ToString();
				cell.Visible = false;
				MyRow.Cells.Add(cell);

				cell = new System.Web.UI.WebControls.TableCell();
				cell.Text = objAy[13]==null?"0":objAy[13].ToString();
				cell.Visible = false;
				MyRow.Cells.Add(cell);

				tbMain.Rows.Add(MyRow);
			}

			// Footer row 0 must already have at least nine cells. Cells 2–8 receive a fresh
			// TextBox, or "0.00" text for a non-editable day.
			for( int i = 0;i < 7;i++)
			{
				if(this.m_bEditable[i])
				{
					TextBox MyTextBox = new TextBox();
					MyTextBox.ID = "txtDayInput_" + i.ToString() + "_" + i.ToString();
					MyTextBox.Attributes.Add("size", "5");
					MyTextBox.Text = "0.00";

					this.tbFooter.Rows[0].Cells[2+i].Controls.Clear();
					this.tbFooter.Rows[0].Cells[2+i].Controls.Add(MyTextBox);
				}
				else
					this.tbFooter.Rows[0].Cells[2+i].Text = "0.00";
			}

		}

		/// <summary>
		/// Fills the detail panel from m_tbBulkTime for the cell named in TextboxName, with row i
		/// and day j taken from the name. The text is split on newlines into alternating names and
		/// values, and each pair is shown as two inputs in one row. For example, "Color\nRed\n"
		/// splits to ["Color","Red",""]: the first row is Color and Red, while the trailing "" has
		/// no partner, so its row is removed again.
		/// </summary>
		private void DisplayDetail(string strPID, string strTID, string strDate)
		{
			int i = GetNumFromName(this.TextboxName.Value, RowOrColumn.row);
			int j = GetNumFromName(this.TextboxName.Value, RowOrColumn.column);
			int iOTRATE		= (int)m_tbBulkTime.Rows[i][j+28];
			int iOTCOST		= (int)m_tbBulkTime.Rows[i][j+35];
			string strCust	= (string)m_tbBulkTime.Rows[i][j+21];
			string strDesc	= (string)m_tbBulkTime.Rows[i][j+14];

			if(cboOTRATE.Visible)
			{
				// Both combos are filled here, for the clicked project and task, before the stored
				// ids are selected in them.
				WebEditionUI.FillASSIGNOTCbo(cboOTRATE, cboOTCOST, init.m_strUID, strPID, strTID);	
				foreach(ListItem item in cboOTRATE.Items ) 
				{
					if(item.Value == iOTRATE.ToString()) 
					{
						item.Selected = true;
						break;
					}
				}
			}

			if(cboOTCOST.Visible)
			{
				foreach(ListItem item in cboOTCOST.Items ) 
				{
					if(item.Value == iOTCOST.ToString()) 
					{
						item.Selected = true;
						break;
					}
				}
			}

			this.txtCustomFields.Value = strCust;
			this.txtDesc.Text = strDesc;

			// Row 0 of TableCustomFields is kept, and any rows left from an earlier display are
			// removed.
			while(this.TableCustomFields.Rows.Count > 1 ) 
				this.TableCustomFields.Rows.RemoveAt(1);

			if(strCust =="")
				return;

			string[] aCust = null;
			char[] c = {'\n'};
			aCust = strCust.Split(c);
			for(int k=0;k<aCust.Length;k++)
			{
				System.Web.UI.WebControls.TableRow MyRow = new System.Web.UI.WebControls.TableRow();
				this.TableCustomFields.Rows.Add(MyRow);

				System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
				cell.Text = "<input type=text size=40 value=\"" + HttpUtility.HtmlAttributeEncode(aCust[k].Trim()) + "\">";
				MyRow.Cells.Add(cell);					
				// The index is advanced again inside the loop, so each pass handles one name and
				// its value.
				k++;
				if(k<aCust.Length && aCust[k]!=null)
				{
					cell = new System.Web.UI.WebControls.TableCell();
					cell.Text = "<input type=text size=40 value=\"" + HttpUtility.HtmlAttributeEncode(aCust[k].Trim()) + "\">";
					MyRow.Cells.Add(cell);						
				}
				else
					this.TableCustomFields.Rows.RemoveAt(this.TableCustomFields.Rows.Count-1);
			}
		

		}

		/// <summary>
		/// Loads the same detail as DisplayDetail, but from TEMPTRANS and TEMPCUSTOM for the given
		/// employee, project, task and date, instead of from m_tbBulkTime. The custom fields are
		/// collected as name and value lines, which is the same newline format that is then split
		/// into input pairs.
		/// </summary>
		private void DisplayDetail1(string strPID, string strTID, string strDate)
		{
			int iOTRATE = 0;
			int iOTCOST = 0;
			string strCust = "";
			string strDesc = "";
			Guid myGuid = Guid.Empty;
			// The employee, project and task values go through Convert.ToInt32, so text that isn't
			// numeric throws before any query runs. Single quotes in the date are doubled inside
			// the SQL literal.
			string strSQL = @" SELECT TOP 1  OTRATEID , OTCOSTID , [DESC] , [ID] FROM TEMPTRANS  WHERE EMPLOYEE = " + Convert.ToInt32(init.m_strUID).ToString() +
				" AND PROJECT = " + Convert.ToInt32(strPID).ToString() + " AND TASK = " + Convert.ToInt32(strTID).ToString() + " AND DATE = '" + (strDate == null ? "" : strDate.Replace("'", "''")) + "'";

			System.Data.SqlClient.SqlDataReader dr = TWDatabase.ReadDataToReader(strSQL);

			while(dr.Read())
			{
				iOTRATE = (int)dr["OTRATEID"]; 
				iOTCOST = (int)dr["OTCOSTID"];
				strDesc = (string)dr["DESC"];
				myGuid = (Guid)dr["ID"];
			}
			dr.Close();

			// The second query is keyed on the ID read by the first one.
			strSQL = " SELECT NAME, VALUE FROM TEMPCUSTOM  WHERE ID = '" + myGuid.ToString() + "'";

			dr = TWDatabase.ReadDataToReader(strSQL);
			while(dr.Read())
			{ 
				strCust = strCust + (string)dr["NAME"] + "\n";
				strCust = strCust + (string)dr["VALUE"] + "\n";
			}
			dr.Close();

			// Load the data
			if(cboOTRATE.Visible)
			{
				// Fills in the OTRATE and OTCOST combos
				WebEditionUI.FillASSIGNOTCbo(cboOTRATE, cboOTCOST, init.m_strUID, strPID, strTID);
				foreach(ListItem item in cboOTRATE.Items ) 
				{
					if(item.Value == iOTRATE.ToString()) 
					{
						item.Selected = true;
						break;
					}
				}
			}

			if(cboOTCOST.Visible)
			{
				foreach(ListItem item in cboOTCOST.Items ) 
				{
					if(item.Value == iOTCOST.ToString()) 
					{
						item.Selected = true;
						break;
					}
				}
			}

			this.txtCustomFields.Value = strCust;
			this.txtDesc.Text = strDesc;


			while(this.TableCustomFields.Rows.Count > 1 ) 
				this.TableCustomFields.Rows.RemoveAt(1);

			if(strCust =="")
				return;

			string[] aCust = null;
			char[] c = {'\n'};
			aCust = strCust.Split(c);
			for(int k=0;k<aCust.Length;k++)
			{
				System.Web.UI.WebControls.TableRow MyRow = new System.Web.UI.WebControls.TableRow();
				this.TableCustomFields.Rows.Add(MyRow);

				System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
				cell.Text = "<input type=text size=40 value=\"" + HttpUtility.HtmlAttributeEncode(aCust[k].Trim()) + "\">";
				MyRow.Cells.Add(cell);					
				k++;
				if(k<aCust.Length && aCust[k]!=null)
				{
					cell = new System.Web.UI.WebControls.TableCell();
					cell.Text = "<input type=text size=40 value=\"" + HttpUtility.HtmlAttributeEncode(aCust[k].Trim()) + "\">";
					MyRow.Cells.Add(cell);						
				}
				else
					this.TableCustomFields.Rows.RemoveAt(this.TableCustomFields.Rows.Count-1);
			}



		}

		/// <summary>
		/// First load: the week is set to end today and the grid is built. Postback: the grid is
		/// always rebuilt first, so the handlers that run after Load find their controls.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);

			if(!IsPostBack)
			{
				PrepareDisplay();
				WebEditionUI.FillProjectAssignmentIntoCombo(cboProject, init.m_strUID);
				WebEditionUI.FillTaskAssignmentIntoCombo(cboTask, cboProject, init.m_strUID);

				// Subtracting six days makes the seven-day window end on today. For example, on
				// the 10th it shows the 4th through the 10th.
				txtDate.Text = (DateTime.Today - new TimeSpan(6, 0, 0, 0, 0)).ToShortDateString();
				ListBulkTime();	
			}
			else
			{
				// When the save button posted, only the rebuild is needed. cmdSave_Click reads the
				// rebuilt controls itself.
				if(Request.Params["cmdSave"] == null)
				{
					ListBulkTime();

					// A save-changes postback stops here, so the detail panel isn't filled again
					// over the values being saved.
					if(Request.Params["cmdSaveChanges"] != null)
						return;

					// TextboxName and TextboxParam are set by the client-side PostBack call on a
					// day cell. The parameter is "PID\tTID\tActDate", so aCell holds those three
					// values in that order.
					if(this.TextboxName.Value.IndexOf("txtDay_") != -1)
					{
						string strCell = this.TextboxParam.Value;
						
						string[] aCell = strCell.Split('\t');

						Control ctrl = this.FindControl(this.TextboxName.Value);

						cmdCustomField.Visible = true;
						cmdGeneral.Visible = true;
						cmdSaveChanges.Visible = true;
						PanelGeneral.Visible = true; 

						if(ctrl != null)
						{
							DisplayDetail(aCell[0], aCell[1], aCell[2]);
						}
					}

				
					// Only rows whose checkbox was posted, meaning checked, are updated. Unchecked
					// rows keep their current "delete" value.
					for(int index = 0; index < m_tbBulkTime.Rows.Count; index ++)
					{
						if(Request.Form["delete_" + index.ToString()] != null)
							m_tbBulkTime.Rows[index]["delete"] = ((CheckBox)(this.FindControl("delete_" + index.ToString()))).Checked;
					}
				}
				else 
					ListBulkTime();
			}
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent attaches the handlers and Page_Load before the base OnInit runs.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdGo.Click += new System.EventHandler(this.cmdGo_Click);
			this.cboProject.SelectedIndexChanged += new System.EventHandler(this.cboProject_SelectedIndexChanged);
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this.cmdGeneral.Click += new System.Web.UI.ImageClickEventHandler(this.cmdGeneral_Click);
			this.cmdCustomField.Click += new System.Web.UI.ImageClickEventHandler(this.cmdCustomField_Click);

			this.cmdSaveChanges.Click += new System.EventHandler(this.cmdSaveChanges_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Writes the detail panel back into the clicked cell's detail columns and stores the table
		/// in session under the key that cmdGo_Click and a successful save remove. If TextboxName
		/// doesn't parse, nothing changes.
		/// </summary>
		private void cmdSaveChanges_Click(object sender, System.EventArgs e)
		{
			
			int row = GetNumFromName(this.TextboxName.Value, RowOrColumn.row); 
			int col = GetNumFromName(this.TextboxName.Value, RowOrColumn.column);

			if(row == -1 || col == -1)
				return;

			m_tbBulkTime.Rows[row][col+14] = txtDesc.Text.Trim();
			m_tbBulkTime.Rows[row][col+21] = txtCustomFields.Value;
			m_tbBulkTime.Rows[row][col+28] = cboOTRATE.SelectedItem.Value;
			m_tbBulkTime.Rows[row][col+35] = cboOTCOST.SelectedItem.Value;

			Session["BulkTimeTable"] = m_tbBulkTime;

		}



		/// <summary>
		/// Builds the table sent to Trans.UpdateBulkTime. It has one row per grid row, with
		/// project, task and delete flag, and for each day: date, hours, editable flag,
		/// description, custom fields and overtime ids. A footer line is appended as one extra row
		/// when it holds input.
		/// </summary>
		private DataTable PrepareUpdate(DateTime dtStart)
		{
			DataTable dtUpdate = new DataTable();
			dtUpdate.Columns.Add("project", typeof(int));
			dtUpdate.Columns.Add("task", typeof(int));

			for(int i = 0; i < 7; i++)
			{
				dtUpdate.Columns.Add("date" + i.ToString(), typeof(DateTime));
				dtUpdate.Columns.Add("day" + i.ToString(), typeof(double));
				dtUpdate.Columns.Add("editable" + i.ToString(), typeof(bool));
				dtUpdate.Columns.Add("description" + i.ToString(), typeof(string));
				dtUpdate.Columns.Add("customfields" + i.ToString(), typeof(string)); 
				dtUpdate.Columns.Add("otrateid" + i.ToString(), typeof(int));
				dtUpdate.Columns.Add("otcostid" + i.ToString(), typeof(int));
			}
			dtUpdate.Columns.Add("delete", typeof(bool));

			for(int i = 0; i < m_tbBulkTime.Rows.Count; i++)
			{
				DataRow MyRow = m_tbBulkTime.Rows[i];
				DataRow NewRow = dtUpdate.NewRow();


				NewRow["project"] = MyRow["ProjectID"];
				NewRow["task"] = MyRow["TaskID"];
				System.Web.UI.WebControls.CheckBox ckBox =  ((System.Web.UI.WebControls.CheckBox)(this.FindControl("delete_" + i.ToString()))); 
				// When the checkbox isn't found, the row is sent with delete set to false.
				if( ckBox == null) // Preventing a system error when the user navigates from page to page without clicking Submit.
				{
					NewRow["delete"] = false;
				}
				else
					NewRow["delete"] = ((System.Web.UI.WebControls.CheckBox)(this.FindControl("delete_" + i.ToString()))).Checked;
				for(int j = 0; j < 7; j++)
				{
					if(m_bEditable[j])
					{
						NewRow["editable" + j.ToString()] = true;
						NewRow["date" + j.ToString()] = dtStart.AddDays(j);

						
						// Grid data rows sit below the three header rows, so source row i is at
						// tbMain row 3 + i, and day j is in cell 2 + j.
						NewRow["day" + j.ToString()] = 
                            Convert.ToDouble((tbMain.Rows[3 + i].Cells[2 + j].Controls[0] as TextBox).Text);

						
						NewRow["description" + j.ToString()] = MyRow[j+14];
						NewRow["customfields" + j.ToString()] = MyRow[j+21];

						NewRow["otrateid" + j.ToString()] = MyRow[28+j];
						NewRow["otcostid" + j.ToString()] = MyRow[35+j];
					}
					else
					{
						NewRow["editable" + j.ToString()] = false;
					}
				}

				dtUpdate.Rows.Add(NewRow);
			}
			// IfInputLine is true only if some editable day is nonzero, so the branch below sets
			// project, task and delete at least once. Days that are zero or non-editable are sent
			// as not editable.
			if(IfInputLine())
			{
				DataRow MyRow = dtUpdate.NewRow();
				for(int i = 0; i < 7; i++)
				{
					if(m_bEditable[i] && m_dInput[i] != 0)
					{
						MyRow["project"] = cboProject.SelectedItem.Value;
						MyRow["task"] = cboTask.SelectedItem.Value;
						MyRow["delete"] = false;
						MyRow["editable" + i.ToString()] = true;
						MyRow["date" + i.ToString()] = dtStart.AddDays(i);
						MyRow["day" + i.ToString()] = m_dInput[i];
					}
					else
						MyRow["editable" + i.ToString()] = false;
				}

				dtUpdate.Rows.Add(MyRow);
			}
			return dtUpdate;
		}

		/// <summary>
		/// Any failure, whether validation, parsing or an error code returned by
		/// Trans.UpdateBulkTime, is turned into a message in the ErrorMsg hidden field, and the
		/// grid is left as it was posted.
		/// </summary>
		private void cmdSave_Click(object sender, System.EventArgs e)
		{
		    try
		    {
				if(!ValidateAll())
					throw new Exception(" Input Data Error, please check!");

				// The new line goes to the project and task currently selected in the combos.
				DataTable dtTemp = PrepareUpdate(DateTime.Parse(this.txtDate.Text));
				int iUpdate = Trans.UpdateBulkTime(init.m_strUID, dtTemp,DateTime.Parse(this.txtDate.Text), init.m_strucEmpPrefs.DAYSTART);
				switch(iUpdate)
				{
					case CONSTANT.ERROR_BULKTIME_DELETE_DATE_NOSEND :
						throw new Exception("Error occurred when delete not sent time enties.");
					case CONSTANT.ERROR_BULKTIME_DELETE_FLAGGED :
						throw new Exception("Error occurred when delete flagged time enties.");
					case CONSTANT.ERROR_BULKTIME_UPDATE :
						throw new Exception("Error occurred when update time enties.");
					
					// On success, the session copy is dropped and the grid is rebuilt so it shows
					// the saved week.
					default:
					    if(Session["BulkTimeTable"] != null)
				        {
					        Session.Remove("BulkTimeTable");
				        }

				        ListBulkTime();
						break;
				}
			}
			catch(Exception ex)
			{
                ErrorMsg.Value = "Saving bulk time error! \n " + ex.Message;
			}

		}
	}
}
