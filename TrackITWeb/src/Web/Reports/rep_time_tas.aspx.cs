/*
 * Renders hours worked per task for a date range, with each task's share of the whole. Page_Load
 * first sums TOTAL over every summary row, then writes one row per task with its hours and
 * percentage, alternating the row background. It finishes with a grand-total row.
 */
using System;
using System.Data;

using Privotia.TrackIT.TrackITComponent;

using System.Web.UI;
using System.Web.UI.WebControls;

namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for rep_time_tas.
	/// </summary>
	public class rep_time_tas : System.Web.UI.Page
	{
		private DateTime m_dtFrom, m_dtTo;
		private enum BackgroudColor
		{
			white = 1,
			other = 2
		}
		/// <summary>
		/// Widths of the three columns NewRow creates: 50+25+25 adds up to 100.
		/// </summary>
		struct WidthArray
		{
			public const string task = "50%"; 
			public const string actual_hours = "25%"; 
			public const string actual_percent = "25%"; 
		}

		protected System.Web.UI.WebControls.Label Header;
		protected System.Web.UI.WebControls.Label Title_DateRange;
		protected System.Web.UI.WebControls.Table TableReport;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateFrom;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateTo;
		public initial init;
		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);


			if(DateFrom.Value == "" || DateTo.Value == "") return;
			m_dtFrom = DateTime.Parse(DateFrom.Value);
			m_dtTo = DateTime.Parse(DateTo.Value);
			HandleHeader();
			DataTable dt = Preference.GetTransTaskSummaryRS(init.m_strUID, m_dtFrom, m_dtTo);
			// A null result and an empty one both show the same single-cell message.
			if(dt == null || dt.Rows.Count == 0)
			{
				TableCell cell = new TableCell();
				TableRow row = new TableRow();
				cell.Text = " No data available for this report. ";
				row.Cells.Add(cell);
				TableReport.Rows.Add(row);
				return;
			}
			bool blBkg = true;
			double dTotalHour = 0;
			TableRow datarow;			

			// The full total must be known before the second pass computes each task's percentage.
			foreach(DataRow row in dt.Rows)
			{
				dTotalHour += (double)row["TOTAL"];
			}

			foreach(DataRow row in dt.Rows)
			{
					// The percentage is the task's hours over all hours, for example 3 of 12
					// giving "25.00%".
					datarow = NewRow((blBkg?BackgroudColor.white:BackgroudColor.other), 
						Server.HtmlEncode((string)row["TASNAME"]), 											
						((double)row["TOTAL"]).ToString("F2"),
						(((double)row["TOTAL"]/dTotalHour)*100).ToString("F2") + "%");
				TableReport.Rows.Add(datarow);
					// The background alternates per task row, starting with RowWhite.
					blBkg = !blBkg;
			}
			// Underlines the hours and percent cells (indexes 1 and 2) of the last task row above
			// the total.
			if(TableReport.Rows.Count>=1)
			{
				TableReport.Rows[TableReport.Rows.Count-1].Cells[1].Font.Underline = true;
				TableReport.Rows[TableReport.Rows.Count-1].Cells[2].Font.Underline = true;
			}
			// The grand-total row takes the next color in the alternation.
			datarow = NewRow((blBkg?BackgroudColor.white:BackgroudColor.other), "&nbsp;&nbsp;&nbsp;Grand Total :", 
				dTotalHour.ToString("F2" ), "100%");
			datarow.Cells[1].Font.Underline = true;
			datarow.Cells[2].Font.Underline = true;
			TableReport.Rows.Add(datarow);
			TableReport.Rows.Add(datarow);
		}
		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#region functions
		private void HandleHeader()
		{
			Header.Text = "TOTAL HOURS WORKED BY " + init.m_strucPrefs.ITETAS + " FOR " + Server.HtmlEncode(Preference.GetEmpNameById(init.m_strUID));
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}
		
		/// <summary>
		/// Builds three cells in order: task, hours and percent. Indexes 1 and 2 are right-aligned
		/// and are the ones the totals underline.
		/// </summary>
		private TableRow NewRow(BackgroudColor backgroud, string strTask, string strActualHours, string strActualPercent)
		{
			TableRow row = new TableRow();
			if(backgroud==BackgroudColor.white) row.CssClass = "RowWhite";
			else row.CssClass = "RowColor";
			TableCell cell = new TableCell();
			cell.Text = strTask;
			cell.Width = new Unit(WidthArray.task);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strActualHours;
			cell.Width = new Unit(WidthArray.actual_hours);
			cell.HorizontalAlign = HorizontalAlign.Right;
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strActualPercent;
			cell.Width = new Unit(WidthArray.actual_percent);
			cell.HorizontalAlign = HorizontalAlign.Right;
			row.Cells.Add(cell);
			return row;
		}		
		
		#endregion
	}
}
