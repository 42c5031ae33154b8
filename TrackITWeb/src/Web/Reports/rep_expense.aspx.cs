/*
 * Renders an expense report for the current user over the period held in the DateFrom and DateTo
 * hidden inputs. Page_Load fetches rows from Preference.GetExpenseList and writes a white header
 * row whenever the date changes, a shaded detail row for each expense, and a white subtotal row
 * when a date group closes. After the loop it adds the last subtotal and a grand total. NewRow
 * builds each six-cell row and turns any non-empty amount into a currency string, so every total
 * passes through it as plain F2 text. Rows must arrive grouped by date for each date to get one
 * header and one subtotal.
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
	/// Summary description for rep_expense.
	/// </summary>
	public class rep_expense : System.Web.UI.Page
	{
		private System.DateTime   		m_dtFrom;
		private System.DateTime   		m_dtTo;
	
		protected System.Web.UI.WebControls.Label Header;
		protected System.Web.UI.WebControls.Label Title_DateRange;
		protected System.Web.UI.WebControls.Table  TableReport;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateFrom;
		protected System.Web.UI.HtmlControls.HtmlInputHidden DateTo;
		public initial			init;

		private enum BackgroudColor {
			white = 1,
			other = 2
		}

		/// <summary>
		/// Widths of the six cells add up to 100 percent (25 + 20 + 12 + 10 + 3 + 30). Cell index 3
		/// is the amount cell, and the underline code relies on that.
		/// </summary>
		private struct WidthArray {
			public const string project = "25%";
			public const string category = "20%";
			public const string ref_num = "12%";
			public const string amount = "10%";
			public const string space = "3%";
			public const string description = "30%";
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
			DataTable dt			 = Preference.GetExpenseList(init.m_strUID, m_dtFrom, m_dtTo);
		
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
			
			// A fixed early sentinel date means no date group is open yet. dtNodate keeps that
			// value so the first date change can be told apart from later ones.
			DateTime dtCurdate = new DateTime( 1900, 01, 01, 0, 0, 0, 0);
			DateTime dtNodate = dtCurdate;
			TableRow trTmp;
			double   dDateAmount = 0;
			double   dGrandTotal = 0;
			string strPro,strCat,strRefNum,strDesc;
			double dExpaAmount = 0;

			//Detail
			foreach(DataRow drTmp in dt.Rows)
			{
				//OnChange the Date
				if((DateTime)drTmp["date"] != dtCurdate)
				{
					//All the date except the first date
					if(dtCurdate != dtNodate)
					{	
						// This closes the previous date group: the amount of its last detail row
						// is underlined, then its subtotal is appended with an underlined amount.
						if(TableReport.Rows.Count >=1)
							TableReport.Rows[TableReport.Rows.Count-1].Cells[3].Font.Underline = true;
						trTmp = NewRow(BackgroudColor.white, "", "", "", dDateAmount.ToString("F2"),"");
						trTmp.Cells[3].Font.Underline = true;
						TableReport.Rows.Add(trTmp);
					}
					//Reinitialize Date
					dtCurdate = (DateTime)drTmp["date"];
					// The running date subtotal restarts at zero for the new group. Its header row
					// shows only the date, in the first cell.
					dDateAmount	 = 0;
					trTmp = NewRow(BackgroudColor.white,((DateTime)drTmp["date"]).ToShortDateString(),"","","","");
					TableReport.Rows.Add(trTmp);
				}

				//Handle Str
				strPro = (string)drTmp["PRONAME"];
				// An empty project name is shown as ?. Non-empty text goes through
				// TWDatabase.FixDBString.
				if(strPro==null || strPro=="")
					strPro = "?";
				else
					strPro = TWDatabase.FixDBString(strPro);

				strCat = (string)drTmp["CATNAME"];
				// An empty category is shown as [None].
				if(strCat==null || strCat=="")
					strCat = "[None]";
				else
					strCat = TWDatabase.FixDBString(strCat);

				// AMOUNT must be stored as a double, since the unboxing cast throws for any other
				// type.
				dExpaAmount = (double)drTmp["AMOUNT"];

				strRefNum = (string)drTmp["INVNUM"];
				strDesc	  = TWDatabase.FixDBString((string)drTmp["DESC"]);
				if(strRefNum=="" || strRefNum==null)
					strRefNum = "";
				else
					strRefNum = TWDatabase.FixDBString(strRefNum);

				if(strDesc=="" || strDesc==null)
					strDesc = "";
				else
					strDesc = TWDatabase.FixDBString(strDesc);

				// Detail rows are shaded and indented with three non-breaking spaces. The amount
				// is passed as F2 text, so 12.5 becomes 12.50, which NewRow parses again and shows
				// as currency.
				trTmp = NewRow(BackgroudColor.other, 
							"&nbsp;&nbsp;&nbsp;" + strPro,
							strCat,
							strRefNum,
							dExpaAmount.ToString("F2"),
							strDesc);
				TableReport.Rows.Add(trTmp);
				// Each amount counts toward both the open date's subtotal and the grand total.
				dDateAmount+=dExpaAmount;
				dGrandTotal+=dExpaAmount;				
			}
			// After the loop the last date group is still open, so its subtotal is written here,
			// labelled Total, before the Grand Total row.
			if(TableReport.Rows.Count >=1)
				TableReport.Rows[TableReport.Rows.Count-1].Cells[3].Font.Underline = true;
			trTmp = NewRow(BackgroudColor.white, "&nbsp;&nbsp;&nbsp;Total", "", "", dDateAmount.ToString("F2"),"");
			trTmp.Cells[3].Font.Underline = true;
			TableReport.Rows.Add(trTmp);
			trTmp = NewRow(BackgroudColor.white, "&nbsp;&nbsp;&nbsp;Grand Total", "", "", dGrandTotal.ToString("F2"),"");
			trTmp.Cells[3].Font.Underline = true;
			TableReport.Rows.Add(trTmp);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run here so that Page_Load is attached to the Load event.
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

		private void HandleHeader()
		{
			// The title uses the expense label from init.m_strucPrefs, so init must be built
			// first. The period uses the long date format D.
			Header.Text = init.m_strucPrefs.ITEEXPS + " FOR " + Preference.GetEmpNameById(init.m_strUID);
			Title_DateRange.Text = "REPORTING PERIOD: From " + m_dtFrom.ToString("D") + " to " + m_dtTo.ToString("D");
		}

		/// <summary>
		/// Builds one six-cell row; the space cell is always empty. White maps to CSS class
		/// RowWhite and the other value maps to RowColor.
		/// </summary>
		private TableRow NewRow(BackgroudColor backgroud, 
							string strPro, 
							string strCate, 
							string strRefNum,
							string strAmount,
							string strDesc)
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
			//Ref_Num
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strRefNum;
			tcTmp.Width		   = new Unit(WidthArray.ref_num);
			trTmp.Cells.Add(tcTmp);		
			//Amount
			tcTmp			   = new TableCell();
			// An empty amount stays blank, as in date header rows. Otherwise the F2 text is parsed
			// back and formatted as currency in the current culture, so 12.50 shows as $12.50
			// under en-US. Both steps use the current culture, so the parse reads the format it
			// wrote.
			if(strAmount!="")
				strAmount	   = Convert.ToDouble(strAmount).ToString("C", System.Threading.Thread.CurrentThread.CurrentCulture);
			tcTmp.Text		   = strAmount;
			tcTmp.Width		   = new Unit(WidthArray.amount);
			tcTmp.HorizontalAlign	= HorizontalAlign.Right;
			trTmp.Cells.Add(tcTmp);		
			//Space
			tcTmp			   = new TableCell();
			tcTmp.Text		   = "";
			tcTmp.Width		   = new Unit(WidthArray.space);
			trTmp.Cells.Add(tcTmp);		
			//Description
			tcTmp			   = new TableCell();
			tcTmp.Text		   = strDesc;
			tcTmp.Width		   = new Unit(WidthArray.description);
			trTmp.Cells.Add(tcTmp);		
			return trTmp;
		}
	}
}
