/*
 * Shows the current user's expense totals for each category over the period held in the DateFrom
 * and DateTo hidden inputs. Page_Load sets the titles through HandleHeader, reads
 * Preference.GetExpenseCategoryRS, and adds one two-cell row per category through NewRow in
 * alternating styles. It sums the TOTAL column into a final grand total row. A null or empty
 * result produces a single no-data row instead.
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
	/// <summary>
	/// Summary description for rep_expense_cate.
	/// </summary>
	public class rep_expense_cate : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Header;
		protected System.Web.UI.WebControls.Label Title_DateRange;
		protected System.Web.UI.WebControls.Table  TableReport;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateFrom;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateTo;
		
		private System.DateTime   		m_dtFrom;
		private System.DateTime   		m_dtTo;
		public initial			init;

		private enum BackgroudColor {
			white = 1,
			other = 2
		}
		/// <summary>
		/// Category and amount widths add up to 100 percent (70 + 30).
		/// </summary>
		private struct WidthArray {
			public const string category = "70%";
			public const string amount = "30%";
		}
			
		private void HandleHeader()
		{
			// The title uses the expense label from init.m_strucPrefs, so init must exist before
			// this runs.
			Header.Text = "TOTAL " + init.m_strucPrefs.ITEEXPS + " BY CATEGORY   FOR " + Preference.GetEmpNameById(init.m_strUID);
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}

		/// <summary>
		/// Cell 0 is the category and cell 1 is the right-aligned amount. A non-empty amount is
		/// parsed back from its F2 text and shown in the current culture's currency format, so 7.5
		/// becomes 7.50 and then $7.50 under en-US.
		/// </summary>
		private TableRow NewRow(BackgroudColor backgroud, string strCate, string strAmount)
		{	
			TableRow trTmp = new TableRow();
			if(backgroud == BackgroudColor.white)
				trTmp.CssClass = "RowWhite";
			else
				trTmp.CssClass = "RowColor";

			TableCell tcTmp;
			//Category
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strCate;
			tcTmp.Width		   = new Unit(WidthArray.category);
			trTmp.Cells.Add(tcTmp);		
			//Amount
			tcTmp			   = new TableCell();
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
			// Without both dates the page stops here, leaving the titles and table empty.
			if(DateFrom.Value=="" || DateTo.Value=="")
			{
				return;
			}

			m_dtFrom = DateTime.Parse(DateFrom.Value);
			m_dtTo	 = DateTime.Parse(DateTo.Value);
			HandleHeader();
			DataTable dt			 = Preference.GetExpenseCategoryRS(init.m_strUID, m_dtFrom, m_dtTo);
		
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
			string strCate;
			double dAmount			= 0;
			double dTotalAmount		= 0;
			TableRow trTmp			 = null;

			foreach(DataRow drTmp in dt.Rows)
			{
				// TOTAL must hold a double and CATNAME a string, because the casts throw
				// otherwise, including on DBNull.
				dAmount = (double)drTmp["TOTAL"];
				strCate = TWDatabase.FixDBString((string)drTmp["CATNAME"]);
				dTotalAmount+=dAmount;
				trTmp = NewRow(bW?BackgroudColor.white:BackgroudColor.other , 
						strCate,
						dAmount.ToString("F2"));
				TableReport.Rows.Add(trTmp);
				bW = !bW;
			}
			// The last category amount is underlined so it reads as the rule above the sum.
			if(TableReport.Rows.Count >= 1)
				TableReport.Rows[TableReport.Rows.Count-1].Cells[1].Font.Underline = true;
			// bW has already flipped after the last category, so the grand total continues the
			// alternation. After three categories (white, shaded, white) the grand total row is
			// shaded.
			trTmp = NewRow(bW?BackgroudColor.white:BackgroudColor.other, "&nbsp;&nbsp;&nbsp;Grand Total :", dTotalAmount.ToString("F2"));
			trTmp.Cells[1].Font.Underline = true;
			TableReport.Rows.Add(trTmp);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Page_Load is attached to the Load event only through this call to InitializeComponent.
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
