/*
 * Lists the user's expense entries for a date range. Editable rows can be opened for editing, each
 * row shows a status icon, and deletable rows can be removed by checkbox. Page_Load may take the
 * range from the from/to query values and runs DeleteRows on a postback whose event target is
 * "delete". It then rebinds through FillExpenseList, and DataGrid1_PreRender decorates each bound
 * row. The range is held in init.m_strucEmpPrefs.
 */
namespace Privotia.TrackIT.Web
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Privotia.TrackIT;
	using Privotia.TrackIT.TrackITComponent;

	/// <summary>
	///		Summary description for expenseList.
	/// </summary>
	public class expenseList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblListTitle;
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;

		public initial init;

		/// <summary>
		/// Cell indexes into each grid row, in the grid's column order.
		/// </summary>
		public struct TableOrder
		{
			public const int ICON = 0;
			public const int date = 1;
			public const int project = 2;
			public const int category = 3;
			public const int amount = 4;
			public const int client_cost = 5;
			public const int description = 6;
			public const int Delete = 7;
			public const int ID = 8;
			public const int SHEET = 9;
			public const int markup = 10;
			public const int Fixed = 11;
			public const int editable = 12;
			public const int deletable =13;
			public const int status = 14;
		}



		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);
			if (!IsPostBack )
			{
				if ( Request.QueryString.Count !=0 )
				{
					// If either date is missing or cannot be parsed, the stored range is left
					// unchanged.
					try
					{
						DateTime tFrom = DateTime.Parse(Request.QueryString["from"]);
						DateTime tTo = DateTime.Parse(Request.QueryString["to"]);

						init.m_strucEmpPrefs.EDFROM = tFrom;
						init.m_strucEmpPrefs.EDTO = tTo;
					}
					catch(Exception )
					{
					}
				}
			}
			else
			{
				if ( Request.Form["__EVENTTARGET"].ToLower() == "delete" )
				{
					// On failure the method returns before FillExpenseList, so the grid is not
					// rebound on that request.
					if ( DeleteRows() != CONSTANT.ERROR_NOERROR)
					{
						ErrorMsg.Value = "Deleting Expense Entry error!";
						return;
					}
				}
			}
			FillExpenseList();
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
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PreRender += new System.EventHandler(this.DataGrid1_PreRender);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region FillExpenseList

		private void FillExpenseList()
		{
			DataTable dt = Expenses.GetAllExpenseForUser( init.m_strUID , init.m_strucEmpPrefs.EDFROM, init.m_strucEmpPrefs.EDTO);
			DataGrid1.DataSource = dt;
			DataGrid1.DataBind();

		}

		#endregion

		#region DataGrid_PreRender
		private void DataGrid1_PreRender(object sender, System.EventArgs e)
		{
			foreach(DataGridItem dgi in DataGrid1.Items )
			{
				System.Web.UI.WebControls.Image im = new System.Web.UI.WebControls.Image();

				//editable
				if ( dgi.Cells[TableOrder.editable].Text.ToLower() == "true"  )
				{
					((LinkButton )dgi.Cells[TableOrder.date].Controls[0]).Enabled = true;

					((WebControl)dgi.Cells[TableOrder.date].Controls[0]).Attributes.Add("onClick", 
						"EditRow('" + dgi.Cells[TableOrder.ID].Text + "');"); 
				}
				else
				{
					((LinkButton )dgi.Cells[TableOrder.date].Controls[0]).Enabled = false;
				}
								
				dgi.Cells[TableOrder.ICON].Controls.Clear();
				// The status letters U, R and A each choose an icon. Any other value leaves
				// ImageUrl empty, so no image is added.
				switch(dgi.Cells[TableOrder.status].Text)
				{
					case "U":
						im.ImageUrl =  "images\\sent.gif";
						break;
					case "R":
						im.ImageUrl =  "images\\unapproved.gif";
						break;
					case "A":
						im.ImageUrl =  "images\\approved.gif";
						break;
				}
				if (im.ImageUrl !="" )
					dgi.Cells[TableOrder.ICON].Controls.Add(im);

				// The delete checkbox appears only on rows marked deletable, and not when the page
				// was reached from an address containing "submit".
				if ( (Request.UrlReferrer == null || Request.UrlReferrer.AbsoluteUri.IndexOf("submit") == -1)  && 
					dgi.Cells[TableOrder.deletable].Text.ToLower() == "true" )
				{
					CheckBox ck = new CheckBox();
					ck.ID = "ckbDelete" ;
					dgi.Cells[TableOrder.Delete].Controls.Add(ck);
				}
			}

			WebEditionUI.ArrangeDataGridItemBackgroud(DataGrid1, 1);
		}

		#endregion

		#region DeleteRows
		private int DeleteRows()
		{
			int iSelCnt = 0;
			string strUName = "";
			string strSQL =  "DELETE FROM TEMPACTEXP WHERE " ;
			try
			{
				foreach(DataGridItem dgi in DataGrid1.Items)
				{
					strUName = dgi.UniqueID;
					// The checkboxes are created in PreRender and are not recreated before
					// Page_Load, so the raw form is read instead, where a ticked box posts "on".
					// The rows are those kept from the previous render.
					if ( Request.Form[strUName + this.IdSeparator + "ckbDelete"] == "on" )
					{
						// Quotes in the ID are doubled. Two ticked rows with IDs 5 and 9 give the
						// condition ID='5' OR ID='9'.
						strSQL +=  ( iSelCnt == 0 ? "" : " OR " ) + " ID='" + dgi.Cells[TableOrder.ID].Text.Replace("'", "''") + "' ";
						iSelCnt += 1;
					}
				}

				// With nothing ticked, no statement runs and the call counts as a success.
				if (iSelCnt == 0)
					return CONSTANT.ERROR_NOERROR;

				TWDatabase.ExecuteSQL( strSQL);
				return CONSTANT.ERROR_NOERROR;
			}
			catch (Exception)
			{
				return CONSTANT.ERROR_GENERAL;
			}
		}
		#endregion

		#region DataGrid_ItemCommand
		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Marks the clicked row as the grid's selected item.
			DataGrid1.SelectedIndex = e.Item.ItemIndex ;
		}
		#endregion

	}
}
