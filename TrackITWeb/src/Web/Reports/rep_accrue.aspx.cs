/*
 * Builds an accrual report page for the current user. Page_Load reads the reporting period from
 * two hidden inputs, fills the title labels through HandleHeader, then turns each row returned by
 * Submit.GetAccrualList into a three-cell table row built by NewRow, alternating two row styles.
 * The period is shown only in the title, because the list query receives the user id alone. When
 * either date is empty the page renders with no title and no rows, and an empty result shows a
 * single no-data row instead.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Privotia.TrackIT.TrackITComponent ;

namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for rep_accrue.
	/// </summary>
	public class rep_accrue : System.Web.UI.Page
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
		/// Widths of the three cells; 55 + 20 + 25 add up to 100 percent.
		/// </summary>
		private struct WidthArray {
			public const string result = "55%";
			public const string from = "20%";
			public const string adjustment = "25%";
		}

		private void HandleHeader()
		{
			Header.Text = "Accrual Results FOR " + Preference.GetEmpNameById(init.m_strUID);
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}

		/// <summary>
		/// Builds one row of result, start date and adjustment. White gives CSS class RowWhite and
		/// the other value gives RowColor; the adjustment cell is right-aligned.
		/// </summary>
		private TableRow NewRow(BackgroudColor backgroud, string strResult, string strFrom, string strAdjustment)
		{	
			TableRow trTmp = new TableRow();
			if(backgroud == BackgroudColor.white)
				trTmp.CssClass = "RowWhite";
			else
				trTmp.CssClass = "RowColor";

			TableCell tcTmp;
			//Result
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strResult;
			tcTmp.Width		   = new Unit(WidthArray.result);
			trTmp.Cells.Add(tcTmp);		
			//From
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strFrom;
			tcTmp.Width		   = new Unit(WidthArray.from);
			trTmp.Cells.Add(tcTmp);		
			//Adjustment
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strAdjustment;
			tcTmp.Width		   = new Unit(WidthArray.adjustment);
			tcTmp.HorizontalAlign	= HorizontalAlign.Right;
			trTmp.Cells.Add(tcTmp);		
			return trTmp;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			//Declare
			init = new initial(this);

			// Both hidden dates must be present, otherwise the method returns before parsing,
			// leaving Header, Title_DateRange and the table empty.
			if (DateFrom.Value=="" || DateTo.Value=="")
			{
				return;
			}

			// DateTime.Parse uses the current culture and throws on text it cannot read.
			m_dtFrom = DateTime.Parse(DateFrom.Value);
			m_dtTo	 = DateTime.Parse(DateTo.Value);
			// HandleHeader needs init, which was built above, and both period fields, which were
			// just set.
			HandleHeader();
			
			DataTable dt			 = Privotia.TrackIT.TrackITComponent.Submit.GetAccrualList(init.m_strUID);
		
			//No Data
			if(dt.Rows.Count == 0)
			{
				TableCell   tcTmp	 = new TableCell();
				TableRow	trNoData	 = new TableRow();
				tcTmp.Text           = " No data available for this report. ";
				trNoData.Cells.Add(tcTmp);	
				TableReport.Rows.Add(trNoData);
				return;
			}
			
			// bW starts true, so the first data row is white and each later row flips to the other
			// style.
			bool bW					 = true;
			TableRow trTmp			 = null;

			foreach(DataRow drTmp in dt.Rows)
			{
				// START must hold a DateTime, since the cast throws on any other value, including
				// DBNull.
				trTmp = NewRow(bW?BackgroudColor.white:BackgroudColor.other , 
								drTmp["String"].ToString(),
								((DateTime)drTmp["START"]).ToShortDateString(),
								drTmp["ADJUSTMENT"].ToString());
				bW = !bW;
				TableReport.Rows.Add(trTmp);
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Page_Load runs only because InitializeComponent attaches it to the Load event here.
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
