/*
 * Lists the current user's time entries between the from and to dates held in init's employee
 * preferences. On the first request, valid "from" and "to" query values overwrite those dates. A
 * postback whose event target is "delete" first removes the checked rows. Every successful load
 * then rebuilds the title and rebinds the grid. Before rendering, each row's flag cells become
 * edit links, status icons and delete checkboxes, and column widths follow the detailed-time
 * preference.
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
	public class timerlist: System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.Label lblListTitle;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;
		protected System.Web.UI.WebControls.HyperLink HyperLink1;
		private initial init;

		/// <summary>
		/// Indexes into the grid's columns and cells, which must match the grid's column order.
		/// </summary>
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
			public const int delete = 10;
			public const int ID = 11;
			public const int SHEET = 12;
			public const int deletable = 13;
			public const int status = 14;
		}

		private struct Width_Arrangement
		{
			/// <summary>
			/// Eleven widths, applied in order to columns 0 through 10; the non-detailed set gives
			/// start, stop, wage and cost 0%, and those columns are also hidden.
			/// </summary>
			public const string Detailed = "2% 8% 15% 15% 5% 5% 11% 11% 7% 15% 3%";
			public const string NonDetailed = "2% 11% 20% 20% 0% 0% 0% 0% 15% 20% 3%";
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
			this.DataGrid1.ItemCommand += new DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PreRender += new EventHandler(DataGrid1_PreRender);
			this.Load += new EventHandler(Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);

			if(!IsPostBack)
			{
				if(Request.QueryString.Count != 0)
				{
					try
					{
						// Both dates are assigned only after both parse, so if "to" fails, neither
						// is changed; the empty catch keeps the current range.
						DateTime from	= DateTime.Parse(Request.QueryString["from"]);
						DateTime to		= DateTime.Parse(Request.QueryString["to"]);
						init.m_strucEmpPrefs.TDFROM = from;
						init.m_strucEmpPrefs.TDTO = to;
					}
					catch(Exception)
					{
					}
				}
			}
			//Delete row callback
			else if(Request.Form["__EVENTTARGET"].ToLower() == "delete")
			{
				// A failed delete returns before the grid is rebound.
				if(DeleteRows() != CONSTANT.ERROR_NOERROR)
				{
					ErrorMsg.Value = "Deleting Time Entry error!";
					return;
				}				
			}

			PrepareDisplay();
			FillTimeList();
		}

		private void PrepareDisplay()
		{			
			lblListTitle.Text = "<A href='option.aspx'  target='_top'>Hours Worked from " 
				+ init.m_strucEmpPrefs.TDFROM.ToShortDateString() + "  to "
				+ init.m_strucEmpPrefs.TDTO.ToShortDateString() 
				+ ":</A>";
				

			DataGrid1.Columns[TableOrder.cost].HeaderText = init.m_strucPrefs.ITECLI.ToLower() + " overtime rate";		 
			
		}
	    
		private void FillTimeList()
		{
			// The grid is bound on every load, after any deletion, so deleted rows drop out of the
			// list.
			DataTable dtResults = Trans.GetAllTransForUser(init.m_strUID, init.m_strucEmpPrefs.TDFROM, init.m_strucEmpPrefs.TDTO);

			DataGrid1.DataSource = dtResults;
			DataGrid1.DataBind();		
		}

		private void DataGrid1_PreRender(object sender, System.EventArgs e)
		{

            foreach (DataGridItem row in  DataGrid1.Items) 
			{
				
				LinkButton edit = (LinkButton)row.Cells[TableOrder.date].Controls[0];
				System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();

				// The edit cell carries a data flag; a row flagged "true" gets an active date link
				// that clears the Tracking cookie and opens the entry in the timer frame.
				if(row.Cells[TableOrder.edit].Text.ToLower() == "true")
				{
					edit.Enabled = true;	
					edit.Attributes.Add("onClick"," DeleteCookie('Tracking');parent.timerFrame.location='timer.aspx?id="
						+ row.Cells[TableOrder.ID].Text + "';");
				}
				else
				{
					edit.Enabled = false;
				}

				// Known status codes map to icons; any other status leaves the image without a
				// URL, so nothing is added.
				switch(row.Cells[TableOrder.status].Text)
				{
					case CONSTANT.SHEET_STATUS_UNDERREVIEW:
						img.ImageUrl = "images\\sent.gif";
						break;

					case CONSTANT.SHEET_STATUS_REJECTED:
						img.ImageUrl = "images\\unapproved.gif";
						break;

					case "A":
						img.ImageUrl = "images\\approved.gif";
						break;

				}
				
				// The flag text is cleared after use and replaced by the icon, if any.
				row.Cells[TableOrder.edit].Text ="";
				if(img.ImageUrl != "")
				{
					row.Cells[TableOrder.edit].Controls.Add(img);
				}
				
				// Delete boxes are left out when the referring address contains "submit", and for
				// rows not flagged deletable.
				if(Request.UrlReferrer == null || Request.UrlReferrer.AbsoluteUri.IndexOf("submit") == -1)
				{
					if(row.Cells[TableOrder.deletable].Text.ToLower() == "true")
					{
						CheckBox ckbDelete = new CheckBox();

						// The fixed ID sits inside each row's naming container, giving the posted
						// name that DeleteRows looks up.
						ckbDelete.ID = "ckbDelete";
                        						
						row.Cells[TableOrder.delete].Controls.Add(ckbDelete);
					}
				}
				
									
			}
			WebEditionUI.ArrangeDataGridItemBackgroud(DataGrid1,1);		
		
			//using this feather, the width assignment should show be right
			//but we have to assign different width for different view
			string[] strColSize;
			if(init.m_strucEmpPrefs.DETTIM == "T")
			{
				strColSize = Width_Arrangement.Detailed.Split(' ');
			}
			else
			{
				strColSize = Width_Arrangement.NonDetailed.Split(' ');
				DataGrid1.Columns[TableOrder.start].Visible = false;
				DataGrid1.Columns[TableOrder.stop].Visible = false;
				DataGrid1.Columns[TableOrder.cost].Visible = false;
				DataGrid1.Columns[TableOrder.wage].Visible = false;
			}

			for (int I = 0;I<strColSize.Length;I++)
			{
				// Only the first eleven columns get widths, one per entry in the chosen set.
				DataGrid1.Columns[I].HeaderStyle.Width  = new Unit(strColSize[I]);
			}
		}

		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			DataGrid1.SelectedIndex = e.Item.ItemIndex;		
		}

		/// <summary>
		/// Delete the Rows selected.
		/// </summary>
		/// <returns>Returns 1 if no rows are selected</returns>
		private int DeleteRows()
		{
			// Builds one SQL batch from every checked row and runs it in a single call. A checked
			// box posts "on". With no rows checked it returns ERROR_NOERROR without touching the
			// database, and any exception, such as an unparsable GUID cell, returns ERROR_GENERAL.
			// The items here are the ones restored on postback, because Page_Load rebinds only
			// after this call.
			int iCount = 0;
			string itemID = "";
			string strSQL = "";

			try
			{
				foreach (DataGridItem item in DataGrid1.Items)
				{
					itemID = item.UniqueID;
					if(Request.Form[itemID + this.IdSeparator + "ckbDelete"]== "on")
					{
						strSQL += Trans.GetSQLForTempTransDelete(new Guid(item.Cells[TableOrder.ID].Text), new Guid(item.Cells[TableOrder.SHEET].Text));
						++iCount;
					}
				}

				if(iCount == 0)
					return CONSTANT.ERROR_NOERROR;

				TWDatabase.ExecuteSQL(strSQL);
			}
			catch(Exception )
			{
				return CONSTANT.ERROR_GENERAL;
			}

			return CONSTANT.ERROR_NOERROR;
		}
	}
}
