/*
 * Static helpers for pages: the fill methods take a SqlDataReader from Assignment or Expenses,
 * clear a DropDownList, bind the reader's named text and value columns to it and then close the
 * reader. The overtime method fills two lists this way and puts a fixed default entry at the top
 * of each. The grid method colors DataGrid rows in runs that share a cell's text, alternating two
 * colors between runs, and then repaints the selected row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Privotia.TrackIT.TrackITComponent;

namespace Privotia.TrackIT.Web
{
	public class WebEditionUI : System.ComponentModel.Component
	{
		 #region Inilization

		///<summary>
		///Required designer variable.
		///</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Registers the component with the given container before designer setup.
		/// </summary>
		public WebEditionUI(System.ComponentModel.IContainer container)
		{
			///
			///Required for Web.Forms Component Designer support.
			///
			container.Add(this);
			InitializeComponent();
		}

		public WebEditionUI()
		{
			///
			///This call is required by the Component Designer.
			///
			InitializeComponent();
		}
		
		///<summary> 
		///Required method for Designer support - do not modify 
		///the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
		#region Initialize Combo
		public static void FillProjectAssignmentIntoCombo(DropDownList cbo,string strUID)
		{
			SqlDataReader dr;
			dr=Assignment.GetProjectAssignment(strUID);
			try
			{
				cbo.Items.Clear();
				cbo.DataTextField="NAME";
				cbo.DataValueField="ID";
				cbo.DataSource=dr;
				cbo.DataBind();
			}
			finally 
			{
				dr.Close();
			}

			
		}
		public static void FillTaskAssignmentIntoCombo(DropDownList cbo,DropDownList cboProject,string strUID)
		{
			// With no project selected the task list is left unchanged, not cleared.
			if(cboProject.SelectedIndex==-1)
				return;
			SqlDataReader dr;
			dr=Assignment.GetTaskAssignmentWithProject(strUID,cboProject.SelectedItem.Value);
			try
			{
				cbo.Items.Clear();
				cbo.DataTextField="TASNAME";
				cbo.DataValueField="TASID";
				cbo.DataSource=dr;
				cbo.DataBind();
			}
			finally 
			{
				dr.Close();
			}
		}
		public static void FillCategoryCombo(DropDownList cbo)
		{
			SqlDataReader dr;
			dr=Expenses.GetAllCategory();
			try
			{
				cbo.Items.Clear();
				cbo.DataTextField="NAME";
				cbo.DataValueField="ID";
				cbo.DataSource=dr;
				cbo.DataBind();
			}
			finally 
			{
				dr.Close();
			}
		}
		public static void FillASSIGNOTCbo(DropDownList cboCompany,DropDownList cboClient,string UID,string PID,string TID)
		{
			SqlDataReader dr;
			//Company
			dr=Assignment.GetASSIGNOT_Company(UID,PID,TID);
			cboCompany.Items.Clear();
			cboCompany.DataTextField="NAME";
			cboCompany.DataValueField="ID";
			cboCompany.DataSource=dr;
			cboCompany.DataBind();
			// Inserted after DataBind at index 0, so the default entry comes before the bound
			// rows.
			cboCompany.Items.Insert(0,new ListItem("No Overtime", "-1"));
			dr.Close();

			//Client
			dr=Assignment.GetASSIGNOT_Client(UID,PID,TID);
			cboClient.Items.Clear();
			cboClient.DataTextField="NAME";
			cboClient.DataValueField="ID";
			cboClient.DataSource=dr;
			cboClient.DataBind();
			cboClient.Items.Insert(0,new ListItem("Billable", CONSTANT.OVETIME_CLIENT_BILLABLE.ToString()));
			dr.Close();
		}
		#endregion
		#region Arrangement of DataGrid
		/// <summary>
		/// Make same Items in DataGrid have same background
		/// </summary>
		/// <param name="datagrid">The datagrid.</param>
		/// <param name="iItemIndex">Index of the column to compare.</param>
		public static void ArrangeDataGridItemBackgroud(DataGrid datagrid,int iItemIndex)
		{
			// Grouping needs at least two rows; with fewer, the colors set by the grid stay as
			// they are.
			if(datagrid.Items.Count<2)
				return;
			
			int iSelectedIndex=datagrid.SelectedIndex;
			Color color;
			bool blnUseAlterColor;
			// The first run starts with the alternate color when row 0 is an AlternatingItem.
			blnUseAlterColor=(ListItemType.AlternatingItem==datagrid.Items[0].ItemType)?true:false;
			for(int i=0;i<datagrid.Items.Count;i++)
			{
				color=blnUseAlterColor?Color.FromArgb(CONSTANT.COLOR_DATAGRID_ALTERITEM):Color.FromArgb(CONSTANT.COLOR_DATAGRID_ITEM);
				datagrid.Items[i].BackColor=color;
				// Later rows that match row i take its color; at the first row that differs, i
				// becomes j-1, so the outer i++ resumes at that row with the color flipped.
				// Example: cell texts A, A, B give rows 0 and 1 one color and row 2 the other.
				for(int j=i+1;j<datagrid.Items.Count;j++)
					if(datagrid.Items[i].Cells[iItemIndex].Controls.Count==0)
						if(datagrid.Items[j].Cells[iItemIndex].Text==datagrid.Items[i].Cells[iItemIndex].Text)
						{
							datagrid.Items[j].BackColor=color;
						}
						else
						{
							i=j-1;
							blnUseAlterColor=!blnUseAlterColor;
							break;
						}
					else
						if(((LinkButton)datagrid.Items[j].Cells[iItemIndex].Controls[0]).Text==((LinkButton)datagrid.Items[i].Cells[iItemIndex].Controls[0]).Text)
						{
							datagrid.Items[j].BackColor=color;
						}
						else
						{
							i=j-1;
							blnUseAlterColor=!blnUseAlterColor;
							break;
						}
			}
			// Restores the saved selection index.
			datagrid.SelectedIndex=iSelectedIndex;

			// The loop overwrote every row's color, so the selected row is painted again with its
			// own color.
			if(datagrid.SelectedItem!=null)
				datagrid.SelectedItem.BackColor=Color.FromArgb(CONSTANT.COLOR_DATAGRID_SELECTEDITEM);
		}
		#endregion	
	}
}
