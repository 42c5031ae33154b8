/*
 * Renders one user's time entries for a chosen date range as a server-side table grouped by date.
 * Page_Load parses the range from two hidden inputs, fills the header, loads the transactions,
 * then walks them in order. A new heading row starts each time the date changes, with one shaded
 * row per entry beneath it and a subtotal row closing each date, and a grand total ends the table.
 * NewRow builds every row with the same seven columns, so index 4 is always the hours cell that
 * the total rows underline.
 */
using System;
using System.Data;

using Privotia.TrackIT.TrackITComponent;

using System.Web.UI;
using System.Web.UI.WebControls;

namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for rep_time.
	/// </summary>
	public class rep_time : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Header;
		protected System.Web.UI.WebControls.Table TableReport;

		/// <summary>
		/// Set in Page_Load before HandleHeader reads them, so HandleHeader must not run earlier.
		/// </summary>
		private DateTime m_dtFrom, m_dtTo;
		private enum BackgroudColor
		{
			white = 1,
			other = 2
		}
		/// <summary>
		/// Percent widths of the seven columns NewRow creates: 20+17+10+10+10+3+30 adds up to 100.
		/// </summary>
		struct WidthArray
		{
			public const string project = "20%"; 
			public const string task = "17%";
			public const string start = "10%"; 
			public const string stop = "10%";
			public const string total = "10%";
			public const string space = "3%"; 
			public const string description = "30%"; 
		}
		protected System.Web.UI.WebControls.Label Title_DateRange;
		protected System.Web.UI.WebControls.Label Title;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateFrom;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateTo;
		public initial init;
		#region functions
		private void HandleHeader()
		{
			Header.Text = "TIMESHEET FOR " + Server.HtmlEncode(Preference.GetEmpNameById(init.m_strUID));
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}
		
		/// <summary>
		/// Cells come out in a fixed order: project, task, start, stop, total, a blank spacer and
		/// description. Start and stop go through ChangeTimeFormat, and the other texts are set as
		/// given, so callers encode any user data themselves.
		/// </summary>
		private TableRow NewRow(BackgroudColor backgroud, 
															string strPro, string strTask, string strStart, string strStop, string strTotal, string strDesc)
		{
			TableRow row = new TableRow();
			if(backgroud==BackgroudColor.white) row.CssClass = "RowWhite";
			else row.CssClass = "RowColor";
			TableCell cell = new TableCell();
			cell.Text = strPro;
			cell.Width = new Unit(WidthArray.project);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strTask;
			cell.Width = new Unit(WidthArray.task);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = CommonFunction.ChangeTimeFormat(strStart);
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.Width = new Unit(WidthArray.start);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = CommonFunction.ChangeTimeFormat(strStop);
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.Width = new Unit(WidthArray.stop);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strTotal;
			cell.Width = new Unit(WidthArray.total);
			cell.HorizontalAlign = HorizontalAlign.Right;
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = "";
			cell.Width = new Unit(WidthArray.space);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strDesc;
			cell.Width = new Unit(WidthArray.description);
			row.Cells.Add(cell);

			return row;
		}
		
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Built on every request before the early return; it supplies m_strUID for the header
			// and the query.
			init = new initial(this);

			// If either hidden date is empty, the page renders with an empty header and no table
			// rows.
			if(DateFrom.Value == "" || DateTo.Value == "") return;
			m_dtFrom = DateTime.Parse(DateFrom.Value);
			m_dtTo = DateTime.Parse(DateTo.Value);
			HandleHeader();
			DataTable dt = Trans.GetAllTransForUser(init.m_strUID, m_dtFrom, m_dtTo);
			if(dt.Rows.Count == 0)
			{
				TableCell cell = new TableCell();
				TableRow row = new TableRow();
				cell.Text = " No data available for this report. ";
				row.Cells.Add(cell);
				TableReport.Rows.Add(row);
				return;
			}
			// 1900-01-01 marks "no date group yet". dtTop keeps that value, so the first date
			// change prints a heading but no subtotal.
			DateTime dtCur = new DateTime(1900,1,1);
			DateTime dtTop = dtCur;
			double dSubTotal = 0;
			double dTotal = 0;
			double dDur = 0;
			TableRow datarow;
			foreach(DataRowView row in dt.DefaultView)
			{
				// A new group starts only when the date differs from the previous row's date, so
				// rows for one date must be adjacent to get a single heading and subtotal.
				if(DateTime.Parse( (string)row["date"]) != dtCur)
				{
					if(dtCur!=dtTop)
					{//print SubTotal;
						if(TableReport.Rows.Count>=1)
						{
							// Underlines the hours of the last entry above the subtotal, drawn
							// like a sum line.
							TableReport.Rows[TableReport.Rows.Count-1].Cells[4].Font.Underline = true;
						}
						// Subtotal of the date group that just ended, for example entries of 1.5
						// and 2.25 giving "3.75".
						datarow = NewRow(BackgroudColor.white, "&nbsp;&nbsp;&nbsp;Total", "", "", "", Convert.ToDecimal(dSubTotal).ToString("F2"), "" );
						datarow.Cells[4].Font.Underline = true;
						TableReport.Rows.Add(datarow);
					}
					dtCur = DateTime.Parse((string)row["date"]);
					// Reset only after the previous group's subtotal has been printed.
					dSubTotal = 0;
					datarow = NewRow(BackgroudColor.white, DateTime.Parse((string)row["date"]).ToString("D") , "", "", "", "", "" );
					TableReport.Rows.Add(datarow);
				}
				// The duration column is unboxed straight to double, so it must hold a double.
				dDur = (double)row["duration"];
				datarow = NewRow(BackgroudColor.other, "&nbsp;&nbsp;&nbsp;" + Server.HtmlEncode((string)row["project"]), Server.HtmlEncode((string)row["task"]), (string)row["start"], (string)row["stop"], Convert.ToDecimal(dDur).ToString("F2"), Server.HtmlEncode((string)row["description"]) );
				TableReport.Rows.Add(datarow);
				dSubTotal += dDur;
				dTotal += dDur;
			}
			// The last date group never meets a date change inside the loop, so its subtotal is
			// printed here; dt has at least one row, so a group always exists.
			if(TableReport.Rows.Count>=1)
			{
				TableReport.Rows[TableReport.Rows.Count-1].Cells[4].Font.Underline = true;
			}
			datarow = NewRow(BackgroudColor.white, "&nbsp;&nbsp;&nbsp;Total", "", "", "", Convert.ToDecimal(dSubTotal).ToString("F2"), "" );
			datarow.Cells[4].Font.Underline = true;
			TableReport.Rows.Add(datarow);
			// dTotal sums every entry's duration across all dates.
			datarow = NewRow(BackgroudColor.white, "&nbsp;&nbsp;&nbsp;Grand Total", "", "", "", Convert.ToDecimal(dTotal).ToString(), "" );
			datarow.Cells[4].Font.Underline = true;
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
	}
}
