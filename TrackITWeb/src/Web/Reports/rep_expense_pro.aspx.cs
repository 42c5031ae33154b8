/*
 * Reports the current user's expense totals by project and category over the period in the
 * DateFrom and DateTo hidden inputs. Page_Load reads Preference.GetExpenseSummaryRS and writes one
 * three-cell row for each project and category pair. The project name appears only on the first
 * row of each project, and a Total row is inserted whenever the project id changes. After the loop
 * it adds the last project's total and a grand total. Rows must arrive grouped by PROID for each
 * project to get one subtotal. Row styles switch once per project, not once per row.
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
using Privotia.TrackIT.TrackITComponent ;

namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for rep_expense_pro.
	/// </summary>
	public class rep_expense_pro : System.Web.UI.Page
	{
		private System.DateTime   		m_dtFrom;
		private System.DateTime   		m_dtTo;
		
		protected System.Web.UI.WebControls.Label	      Header;
		protected System.Web.UI.WebControls.Label	      Title_DateRange;
		protected System.Web.UI.WebControls.Table  TableReport;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateFrom;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateTo;
		public initial			init;

		private enum BackgroudColor {
			white = 1,
			other = 2
		}

		/// <summary>
		/// Project, category and amount widths add up to 100 percent (40 + 40 + 20); index 2 is the
		/// amount cell.
		/// </summary>
		private struct WidthArray {
			public const string project = "40%";
			public const string category = "40%";
			public const string amount = "20%";
		}

		private void HandleHeader()
		{
			// The title is built from two configurable labels in init.m_strucPrefs, so init must
			// exist first.
			Header.Text = "TOTAL " + init.m_strucPrefs.ITEEXPS + " BY  "+ init.m_strucPrefs.ITEPRO + " FOR " + Preference.GetEmpNameById(init.m_strUID);
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}

		private TableRow NewRow(BackgroudColor backgroud, string strPro, string strCate, string strAmount)
		{	
			TableRow trTmp = new TableRow();
			if(backgroud == BackgroudColor.white)
				trTmp.CssClass = "RowWhite";
			else
				trTmp.CssClass = "RowColor";

			TableCell tcTmp;
			//Project
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strPro;
			tcTmp.Width		   = new Unit(WidthArray.project);
			trTmp.Cells.Add(tcTmp);		
			//Category
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strCate;
			tcTmp.Width		   = new Unit(WidthArray.category);
			trTmp.Cells.Add(tcTmp);		
			//Amount
			tcTmp			   = new TableCell();
			// A non-empty amount arrives as F2 text and is parsed back into the current culture's
			// currency format.
			if(strAmount!="")
				strAmount	   = Convert.ToDouble(strAmount).ToString("C", System.Threading.Thread.CurrentThread.CurrentCulture);
			tcTmp.Text		   = strAmount;
			tcTmp.Width		   = new Unit(WidthArray.amount);
			tcTmp.HorizontalAlign	= HorizontalAlign.Right;
			trTmp.Cells.Add(tcTmp);		
			return trTmp;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			//Declare
			init = new initial(this);
			// Without both dates the method stops here, leaving the titles and table empty.
			if(DateFrom.Value=="" || DateTo.Value=="")
			{
				return;
			}
			m_dtFrom = DateTime.Parse(DateFrom.Value);
			m_dtTo	 = DateTime.Parse(DateTo.Value);
			HandleHeader();
			DataTable dt			 = Preference.GetExpenseSummaryRS(init.m_strUID, m_dtFrom, m_dtTo);
			
			//No Data
			if(dt == null || dt.Rows.Count == 0)
			{
				TableCell   tcTmp	 = new TableCell();
				TableRow	trNoData	 = new TableRow();
				tcTmp.Text           = " No data available for this report. ";
				trNoData.Cells.Add(tcTmp);	
				TableReport.Rows.Add(trNoData);
				return;
			}
			
			bool bW					 = true;
			double dTotalAmount		 = 0;
			string strPro;
			string strCategory		 = "";
			double dCatAmount		 = 0;
			double dProAmount		 = 0;
			// curProId starts at 0, so a first row with a nonzero project id counts as a change
			// and opens the first group.
			int	curProId			 = 0;
			TableRow trTmp			 = null;

			foreach(DataRow drTmp in dt.Rows)
			{
				//change to another project
				if((int)drTmp["PROID"] != curProId)
				{
					//if not the first pro
					if(TableReport.Rows.Count >= 1)
					{
						//Sub Total
						if(TableReport.Rows.Count >= 1)
							TableReport.Rows[TableReport.Rows.Count-1].Cells[2].Font.Underline = true;
						// A project change after rows already exist closes the previous project.
						// Its last amount is underlined, and a Total row carrying dProAmount is
						// added in that project's style before bW flips.
						trTmp = NewRow(bW?BackgroudColor.white:BackgroudColor.other , "&nbsp;&nbsp;&nbsp;Total :", "",  dProAmount.ToString("F2"));
						TableReport.Rows.Add(trTmp);
					}
					//Re let the proAmount = 0
					dProAmount = 0;		

					// The new project id is remembered and its name is printed. bW flips so each
					// project takes the other style; because bW began true, the first project is
					// shaded.
					curProId  = (int)drTmp["PROID"];
					strPro = TWDatabase.FixDBString	((string)drTmp["PRONAME"]);
					bW = !bW;
				}
				//the same pro
				else
				{
					// Later rows of the same project leave the project cell blank.
					strPro = "";
				}

				dCatAmount = (double)drTmp["TOTAL"];
				strCategory = TWDatabase.FixDBString((string)drTmp["CATNAME"]);
				// Each category total adds to both the project subtotal and the grand total. For
				// example, categories of 10 and 5.25 in one project give a Total of 15.25.
				dProAmount+=dCatAmount;
				dTotalAmount+=dCatAmount;
	
				trTmp = NewRow(bW?BackgroudColor.white:BackgroudColor.other , 
						strPro,
						strCategory,
						dCatAmount.ToString("F2"));
				TableReport.Rows.Add(trTmp);
			}
			//The Last project total
			if(TableReport.Rows.Count >= 1)
				TableReport.Rows[TableReport.Rows.Count-1].Cells[2].Font.Underline = true;
			// The loop never closes the final project, so its total is written here in that
			// project's style. The Grand Total row is always white.
			trTmp = NewRow(bW?BackgroudColor.white:BackgroudColor.other , "&nbsp;&nbsp;&nbsp;Total :", "",  dProAmount.ToString("F2"));
			trTmp.Cells[2].Font.Underline = true;
			TableReport.Rows.Add(trTmp);
			trTmp = NewRow(BackgroudColor.white, "&nbsp;&nbsp;&nbsp;Grand Total", "", dTotalAmount.ToString("F2"));
			trTmp.Cells[2].Font.Underline = true;
			TableReport.Rows.Add(trTmp);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Page_Load is attached to the Load event through InitializeComponent here.
		/// </summary>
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
