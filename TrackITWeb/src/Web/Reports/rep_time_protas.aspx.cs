/*
 * Renders hours worked per project and task for a date range, with each task's share of all hours,
 * its estimate and its completion value. Page_Load makes two passes over the summary rows. The
 * first sums TOTAL so that every percentage has its denominator. The second starts a new project
 * group whenever PROID changes, prints a subtotal for the previous group and alternates the
 * background per project. A final subtotal, then a grand total of hours and estimates, closes the
 * table.
 */
using System;
using System.Data;

using Privotia.TrackIT.TrackITComponent;

using System.Web.UI;
using System.Web.UI.WebControls;

namespace Privotia.TrackIT.Web
{
	/// <summary>
	/// Summary description for rep_time_protas.
	/// </summary>
	public class rep_time_protas : System.Web.UI.Page
	{
		private DateTime m_dtFrom, m_dtTo;
		private enum BackgroudColor
		{
			white = 1,
			other = 2
		}
		/// <summary>
		/// Widths of the six columns NewRow creates: 30+30+10+10+10+10 adds up to 100.
		/// </summary>
		struct WidthArray
		{
			public const string project = "30%"; 
			public const string task = "30%";
			public const string actual_hours = "10%"; 
			public const string pcent_ofTotal = "10%"; 
			public const string estimate = "10%"; 
			public const string pcent_comp = "10%"; 
		}
		protected System.Web.UI.WebControls.Label Header;
		protected System.Web.UI.WebControls.Label Title_DateRange;
		protected System.Web.UI.WebControls.Table TableReport;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateFrom;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateTo;
		public initial init;
		#region functions
		private void HandleHeader()
		{
			Header.Text = "TOTAL HOURS WORKED BY " + init.m_strucPrefs.ITEPRO + " AND " + init.m_strucPrefs.ITETAS + " FOR " + Server.HtmlEncode(Preference.GetEmpNameById(init.m_strUID));
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}
		
		/// <summary>
		/// Cells come out in order as project, task, actual hours, percent of total, estimate and
		/// percent complete. The total rows underline indexes 2 to 4.
		/// </summary>
		private TableRow NewRow(BackgroudColor backgroud, string strPro, string strTask, string strActual, string strPofT, string strEsti, string strPcom)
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
			cell.Text = strActual;
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.Width = new Unit(WidthArray.actual_hours);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strPofT;
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.Width = new Unit(WidthArray.pcent_ofTotal);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strEsti;
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.Width = new Unit(WidthArray.estimate);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.Text = strPcom;
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.Width = new Unit(WidthArray.pcent_comp);
			row.Cells.Add(cell);
			return row;
		}		
		
		#endregion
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			init = new initial(this);

			if(DateFrom.Value == "" || DateTo.Value == "") return;
			m_dtFrom = DateTime.Parse(DateFrom.Value);
			m_dtTo = DateTime.Parse(DateTo.Value);
			HandleHeader();
			DataTable dt = Preference.GetTransSummaryRS(init.m_strUID, m_dtFrom, m_dtTo);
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
			// print stays false until the first group opens, so the first PROID change writes no
			// subtotal. curProID -1 serves as "no project yet".
			bool print = false;
			// Flipped at each new project, so the first project renders with RowColor, the next
			// with RowWhite, and so on.
			bool blBkg = true;
			double dTotalHour = 0;
			string proname, tasname;
			double pTotalPcent = 0;
			double pTotalActH = 0;
			double pTotalEsti = 0;
			double GrandTotal = 0;
			double Dur = 0;
			double pcent = 0;
			double estTotal = 0;
			double percomp = 0;
			int curProID = -1;

			TableRow datarow ;		
			// The first pass is needed because each row's percentage divides by the total of all
			// rows before any row is printed.
			foreach(DataRow row in dt.Rows)
			{
				dTotalHour += (double)row["TOTAL"];
			}

			foreach(DataRow row in dt.Rows)
			{
				// Groups follow consecutive PROID changes, so rows must arrive ordered by project
				// to get one subtotal per project.
				if((int)row["PROID"] != curProID)
				{
					if(print)
					{//print SubTotal;
						if(TableReport.Rows.Count>=1)
						{
							TableReport.Rows[TableReport.Rows.Count-1].Cells[2].Font.Underline = true;
							TableReport.Rows[TableReport.Rows.Count-1].Cells[3].Font.Underline = true;
							TableReport.Rows[TableReport.Rows.Count-1].Cells[4].Font.Underline = true;
						}
						// blBkg has not flipped yet, so the subtotal shares the background of the
						// group it closes.
						datarow = NewRow((blBkg?BackgroudColor.white:BackgroudColor.other), 
														"&nbsp;&nbsp;&nbsp;Total :", 
														"" , 
														pTotalActH.ToString("F2"), 
														(pTotalPcent*100).ToString("F2") + "%", 
														pTotalEsti.ToString(), 
														"");
						TableReport.Rows.Add(datarow);
					}
					else 
					{
						print = true;
					}
					pTotalPcent = 0;
					pTotalActH = 0;
					pTotalEsti = 0;
					curProID = (int)row["PROID"];
					// The project name is shown only on a group's first row; later rows get an
					// empty name from the else branch.
					proname = Server.HtmlEncode(TWDatabase.FixDBString((string)row["PRONAME"]));
					blBkg = !blBkg;
				}else 
				{
					proname = "";
				}
				tasname = Server.HtmlEncode(TWDatabase.FixDBString((string)row["TASNAME"]));
				percomp = (double)row["PERCOM"];
				
				Dur = (double)row["TOTAL"];
				pTotalActH += Dur;
				estTotal = (double)row["ESTTOTAL"];
				pTotalEsti += estTotal;
				// GrandTotal accumulates estimates, while the hours grand total is dTotalHour from
				// the first pass.
				GrandTotal += estTotal;
				// For example, 2 hours out of 8 total gives 0.25, shown as "25.00%". If every
				// TOTAL is zero, the double division yields NaN rather than throwing.
				pcent = Dur/dTotalHour;
				pTotalPcent += pcent;
				datarow = NewRow( (blBkg?BackgroudColor.white:BackgroudColor.other), 
													proname, 
													tasname,
													Dur.ToString("F2"),
													(pcent*100).ToString("F2") + "%" , 
													estTotal.ToString("F2"), 
													percomp.ToString("F2"));
				TableReport.Rows.Add(datarow);

			}
			// The last project's subtotal is never triggered by a PROID change, so it is emitted
			// after the loop.
			if(TableReport.Rows.Count>=1)
			{
				TableReport.Rows[TableReport.Rows.Count-1].Cells[2].Font.Underline = true;
				TableReport.Rows[TableReport.Rows.Count-1].Cells[3].Font.Underline = true;
				TableReport.Rows[TableReport.Rows.Count-1].Cells[4].Font.Underline = true;
			}
			datarow = NewRow(	(blBkg?BackgroudColor.white:BackgroudColor.other),
												"&nbsp;&nbsp;&nbsp;Total :", 
												"" , 
												pTotalActH.ToString("F2"),
												(pTotalPcent*100).ToString("F2") + "%",
												pTotalEsti.ToString(),
												"");
			datarow.Cells[2].Font.Underline = true;
			datarow.Cells[3].Font.Underline = true;
			datarow.Cells[4].Font.Underline = true;
			TableReport.Rows.Add(datarow);
			// The hours share is written as a fixed "100%" instead of summing pTotalPcent.
			datarow = NewRow(BackgroudColor.white,
												"&nbsp;&nbsp;&nbsp;Grand Total", 
												"" , 
												dTotalHour.ToString("F2"),
												"100%",
												GrandTotal.ToString("F2"),
												"");
			datarow.Cells[2].Font.Underline = true;
			datarow.Cells[3].Font.Underline = true;
			datarow.Cells[4].Font.Underline = true;
			TableReport.Rows.Add(datarow);
		}
	}
}
