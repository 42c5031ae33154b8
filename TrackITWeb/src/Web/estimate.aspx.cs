/*
 * Shows the current user's task estimates in a grid, optionally narrowed to one project, with an
 * editable percentage box on each row, and writes the entered values back. Page_Load builds a
 * fresh initial helper that holds the user ID and preferences. On first load it fills the project
 * list, adding an "All" entry valued -2, and calls ListEstimate. ListEstimate binds the rows and
 * FillComplField formats hours and adds the boxes. cmdSave_Click reads the posted boxes, calls
 * Preference.UpdateETC per row and lists again.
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
	using System.Data.SqlClient;

	/// <summary>
	///		Summary description for estimate.
	/// </summary>
	public class estimate : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList cboProject;
		protected System.Web.UI.WebControls.Button cmdSave;
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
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
		protected System.Web.UI.HtmlControls.HtmlInputHidden ErrorMsg;

		public initial init;

		/// <summary>
		/// Cell indexes into each grid row. They must match the grid's column order, since every
		/// cell lookup in this page goes through them.
		/// </summary>
		public struct TableOrder
		{
			public const int proname = 0;
			public const int tasname = 1;
			public const int acthours = 2;
			public const int hours = 3;
			public const int completed = 4;
			public const int ETC = 5;
			public const int HOURS = 6;
			public const int ID = 7;
			public const int PID = 8;
			public const int TID = 9;

		}


		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);
			if (!IsPostBack)
			{
				PrepareDisplay();

				WebEditionUI.FillProjectAssignmentIntoCombo(cboProject, init.m_strUID);
				// The -2 value is the sentinel that ListEstimate checks to skip project filtering.
				cboProject.Items.Insert(0, new ListItem("All  " + init.m_strucPrefs.ITEPROS , "-2") );

                ListEstimate();

			}
		}

		#region Prepare Display
		private void PrepareDisplay()
		{
			estimategif.ImageUrl = "images/estimate_on.gif";
			cmdSave.Attributes.Add("onClick", "return ValidateAll() ; ");
		}

		#endregion

		private void ListEstimate()
		{
			SqlDataReader rs;

			rs = Preference.GetEstimateRS(init.m_strUID);
			DataGrid1.DataSource = rs;

			// filter the project
			if (cboProject.SelectedItem.Value != "-2")
			{
				DataTable dt = new DataTable("Estimate");
				for (int i = 0; i < rs.FieldCount; i++)
				{
					dt.Columns.Add(rs.GetName(i), rs.GetFieldType(i));
				}

				while (rs.Read())
				{
					object[] v = new object[rs.FieldCount];
					rs.GetValues(v);

					// Column 1 of the reader is compared as text with the selected project value,
					// so only that project's rows are copied. The reader is forward-only, so once
					// it is read here it can no longer feed the grid; that is why the table
					// replaces it as the data source.
					if (v[1].ToString() == cboProject.SelectedItem.Value)
					{
						dt.Rows.Add(v);
					}
				}
				DataGrid1.DataSource = dt;
			}
				
			DataGrid1.DataBind();
			// Closed only after DataBind, because with no filter the grid reads its rows straight
			// from this reader.
			rs.Close();

			FillComplField();
			WebEditionUI.ArrangeDataGridItemBackgroud(DataGrid1, 0);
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
			this.cboProject.SelectedIndexChanged += new System.EventHandler(this.cboProject_SelectedIndexChanged);
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void FillComplField()
		{
			double hours, etc;
			foreach(DataGridItem dgi in DataGrid1.Items)
			{
				if ( dgi.ItemType == ListItemType.Header )
					break;
				try
				{
					dgi.Cells[TableOrder.acthours].Text = Convert.ToDecimal( dgi.Cells[TableOrder.acthours].Text ).ToString();
				}
				catch (Exception)
				{
					dgi.Cells[TableOrder.acthours].Text = "0.00";
				}
				hours = Convert.ToDouble( dgi.Cells[TableOrder.HOURS].Text );
				etc = Convert.ToDouble( dgi.Cells[TableOrder.ETC].Text );

				TextBox tb = new TextBox();
				
				tb.ID = "percentage" ;
				tb.Attributes.Add("size", "6");	
				dgi.Cells[TableOrder.completed].Controls.AddAt(0, tb);
				// Example: HOURS 10 and ETC 4 give a completed box of 40.00. If either value is
				// zero the box shows 0.00.
				if ( hours!=0 && etc!=0 )
				{
					((TextBox)dgi.Cells[TableOrder.completed].Controls[0]).Text =
						(etc / hours * 100).ToString("F2");
				}
				else
					((TextBox)dgi.Cells[TableOrder.completed].Controls[0]).Text = 
						"0.00"; 
			}
		}


		private bool ValidateAll()
		{
			try
			{

				return true;
			}
			catch(Exception)
			{
				return false;
			}

		}
		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			if (!ValidateAll())
			{
				ErrorMsg.Value  = "Input Data Error! \n Please Check !";
				return;
			}

			try
			{
				string strKey;
				foreach(DataGridItem dgi in DataGrid1.Items)
				{
					// The percentage boxes are added only while listing and are not recreated on
					// postback. Their values are therefore read from the raw form, under the name
					// built from the grid item's UniqueID and the box ID.
					strKey = dgi.UniqueID + this.IdSeparator + "percentage";
					Preference.UpdateETC(dgi.Cells[TableOrder.ID].Text,
						dgi.Cells[TableOrder.PID].Text,
						dgi.Cells[TableOrder.TID].Text, 
						init.m_strUID, Request.Form[strKey]); 
				}
                ListEstimate();
			}
			catch (Exception)
			{
				ErrorMsg.Value    = " Saving Estimate error!" ;
			}
		}

		private void cboProject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            ListEstimate();
		}
	}
}
