using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using System.Web;
using System.Threading;
using System.Globalization;
namespace Privotia.TrackIT.TrackITComponent
{
	/// <summary>
	/// Transaction Object
	/// </summary>
	public class Trans : System.ComponentModel.Component
	{
		private Container components = null;

		public Trans(IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}
		
		public Trans()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#region Public Routines(For Outside)
		/** 
		 * @name		GetTempTransForUser
		 * @desc	    return Trans as Data Reader for a user
		 * @args		UID
		 * @args		Start Date
		 * @args		Stop Date
		 * @return		SqlDataReader
		 */
		public static SqlDataReader GetTempTransForUser(string strUID, DateTime dtStart, DateTime dtStop)
		{				  
			// GetAllTransForUser reads these columns by position: ID, project, task, date, start,
			// stop, total, description, cost, wage, SHEET, STATUS. Dates are compared as yyyyMMdd
			// text and returned in style 101, mm/dd/yyyy. Wage comes through the 'W' assignment
			// matched on OTRATEID, and cost through the 'C' assignment matched on OTCOSTID.
			string strSQL = "SELECT TEMPTRANS.[ID], PROJECT.NAME AS ProjectName, TASK.NAME AS TaskName,  CONVERT(nvarchar,TEMPTRANS.[DATE],101), TEMPTRANS.START, TEMPTRANS.STOP, TEMPTRANS.TOTAL, TEMPTRANS.[DESC], OVERTIME_1.NAME AS cost, OVERTIME.NAME AS wage, SHEET   , SHEET.STATUS as STATUS FROM TEMPTRANS LEFT OUTER JOIN PROJECT ON TEMPTRANS.PROJECT = PROJECT.ID LEFT OUTER JOIN TASK ON TEMPTRANS.TASK = TASK.ID LEFT OUTER JOIN ASSIGNOT ON TEMPTRANS.PROJECT = ASSIGNOT.PROJECT AND TEMPTRANS.TASK = ASSIGNOT.TASK AND TEMPTRANS.EMPLOYEE = ASSIGNOT.EMPLOYEE AND TEMPTRANS.OTRATEID = ASSIGNOT.OVERTIME AND  ASSIGNOT.TYPE = 'W'  LEFT  OUTER JOIN OVERTIME ON ASSIGNOT.OVERTIME = OVERTIME.ID LEFT OUTER JOIN ASSIGNOT ASSIGNOT_1 ON TEMPTRANS.PROJECT = ASSIGNOT_1.PROJECT AND TEMPTRANS.TASK = ASSIGNOT_1.TASK AND TEMPTRANS.EMPLOYEE = ASSIGNOT_1.EMPLOYEE AND TEMPTRANS.OTCOSTID = ASSIGNOT_1.OVERTIME AND  ASSIGNOT_1.TYPE = 'C'  LEFT  OUTER JOIN OVERTIME OVERTIME_1 ON ASSIGNOT_1.OVERTIME = OVERTIME_1.ID  LEFT OUTER JOIN SHEET ON TEMPTRANS.SHEET = SHEET.ID WHERE TEMPTRANS.EMPLOYEE = " + strUID + " AND TEMPTRANS.[DATE]>='" + dtStart.ToString("yyyyMMdd") + "' AND TEMPTRANS.[DATE]<='" + dtStop.ToString("yyyyMMdd") + "' ORDER BY TEMPTRANS.[DATE], TEMPTRANS.START";
				
			SqlDataReader dataReader = TWDatabase.ReadDataToReader(strSQL);
			return dataReader;
		}

		public static SqlDataReader GetTransForUser(string strUID, DateTime dtStart, DateTime dtStop)
		{
			// Same positions as the temporary query, but ending at wage, with no SHEET or STATUS
			// column.
			string strSQL = "SELECT TRANS.[ID], PROJECT.NAME AS ProjectName,TASK.NAME AS TaskName,  CONVERT(nvarchar,TRANS.[DATE],101), TRANS.START, TRANS.STOP, TRANS.TOTAL, TRANS.[DESC], OVERTIME_1.NAME AS cost, OVERTIME.NAME AS wage FROM TRANS LEFT OUTER JOIN PROJECT ON TRANS.PROJECT = PROJECT.ID LEFT OUTER JOIN TASK ON TRANS.TASK = TASK.ID LEFT OUTER JOIN ASSIGNOT ON TRANS.PROJECT = ASSIGNOT.PROJECT AND TRANS.TASK = ASSIGNOT.TASK AND TRANS.EMPLOYEE = ASSIGNOT.EMPLOYEE AND TRANS.OTRATE = ASSIGNOT.OVERTIME  LEFT OUTER JOIN OVERTIME ON ASSIGNOT.OVERTIME = OVERTIME.ID LEFT OUTER JOIN ASSIGNOT ASSIGNOT_1 ON TRANS.PROJECT = ASSIGNOT_1.PROJECT AND TRANS.TASK = ASSIGNOT_1.TASK AND TRANS.EMPLOYEE = ASSIGNOT_1.EMPLOYEE AND TRANS.OTCOST = ASSIGNOT_1.OVERTIME LEFT OUTER JOIN OVERTIME OVERTIME_1 ON ASSIGNOT_1.OVERTIME = OVERTIME_1.ID WHERE TRANS.EMPLOYEE = " + strUID + " AND TRANS.DATE>='" + dtStart.ToString("yyyyMMdd") + "' AND TRANS.DATE<='" + dtStop.ToString("yyyyMMdd") + "' ORDER BY TRANS.DATE, TRANS.START";
			SqlDataReader dataReader = TWDatabase.ReadDataToReader(strSQL);
			return dataReader;
		}

		public static SqlDataReader GetAllTransReaderForUser(string strUID, DateTime dtStart, DateTime dtStop)
		{
			string strSQL1, strSQL2, strSQL3;
			// IDs are cast to sql_variant because TEMPTRANS ids are GUIDs and TRANS ids are
			// integers, and UNION ALL needs one type per column.
			strSQL1 = "SELECT CAST(TEMPTRANS.[ID] AS sql_variant) AS [ID], PROJECT.NAME AS ProjectName, TASK.NAME AS TaskName,  CONVERT(nvarchar,TEMPTRANS.[DATE],101) AS [DATE], TEMPTRANS.START, TEMPTRANS.STOP, TEMPTRANS.TOTAL, TEMPTRANS.[DESC], OVERTIME_1.NAME AS cost, OVERTIME.NAME AS wage, SHEET   , SHEET.STATUS as STATUS FROM TEMPTRANS LEFT OUTER JOIN PROJECT ON TEMPTRANS.PROJECT = PROJECT.ID LEFT OUTER JOIN TASK ON TEMPTRANS.TASK = TASK.ID LEFT OUTER JOIN ASSIGNOT ON TEMPTRANS.PROJECT = ASSIGNOT.PROJECT AND TEMPTRANS.TASK = ASSIGNOT.TASK AND TEMPTRANS.EMPLOYEE = ASSIGNOT.EMPLOYEE AND TEMPTRANS.OTCOSTID = ASSIGNOT.OVERTIME LEFT OUTER JOIN OVERTIME ON ASSIGNOT.OVERTIME = OVERTIME.ID LEFT OUTER JOIN ASSIGNOT ASSIGNOT_1 ON TEMPTRANS.PROJECT = ASSIGNOT_1.PROJECT AND TEMPTRANS.TASK = ASSIGNOT_1.TASK AND TEMPTRANS.EMPLOYEE = ASSIGNOT_1.EMPLOYEE AND TEMPTRANS.OTRATEID = ASSIGNOT_1.OVERTIME LEFT OUTER JOIN OVERTIME OVERTIME_1 ON ASSIGNOT_1.OVERTIME = OVERTIME_1.ID  LEFT OUTER JOIN SHEET ON TEMPTRANS.SHEET = SHEET.ID WHERE TEMPTRANS.EMPLOYEE = " + strUID + " AND TEMPTRANS.[DATE]>='" + dtStart.ToString("yyyyMMdd") + "' AND TEMPTRANS.[DATE]<='" + dtStop.ToString("yyyyMMdd") + "' ";

			// NULL SHEET and STATUS keep the column count equal to the temporary branch.
			strSQL2 = "SELECT CAST(TRANS.[ID] AS sql_variant) AS [ID], PROJECT.NAME AS ProjectName,TASK.NAME AS TaskName,  CONVERT(nvarchar,TRANS.[DATE],101) AS [DATE], TRANS.START, TRANS.STOP, TRANS.TOTAL, TRANS.[DESC], OVERTIME_1.NAME AS cost, OVERTIME.NAME AS wage, NULL AS SHEET, NULL AS STATUS FROM TRANS LEFT OUTER JOIN PROJECT ON TRANS.PROJECT = PROJECT.ID LEFT OUTER JOIN TASK ON TRANS.TASK = TASK.ID LEFT OUTER JOIN ASSIGNOT ON TRANS.PROJECT = ASSIGNOT.PROJECT AND TRANS.TASK = ASSIGNOT.TASK AND TRANS.EMPLOYEE = ASSIGNOT.EMPLOYEE AND TRANS.OTRATE = ASSIGNOT.OVERTIME  LEFT OUTER JOIN OVERTIME ON ASSIGNOT.OVERTIME = OVERTIME.ID LEFT OUTER JOIN ASSIGNOT ASSIGNOT_1 ON TRANS.PROJECT = ASSIGNOT_1.PROJECT AND TRANS.TASK = ASSIGNOT_1.TASK AND TRANS.EMPLOYEE = ASSIGNOT_1.EMPLOYEE AND TRANS.OTCOST = ASSIGNOT_1.OVERTIME LEFT OUTER JOIN OVERTIME OVERTIME_1 ON ASSIGNOT_1.OVERTIME = OVERTIME_1.ID WHERE TRANS.EMPLOYEE = " + strUID + " AND TRANS.DATE>='" + dtStart.ToString("yyyyMMdd") + "' AND TRANS.DATE<='" + dtStop.ToString("yyyyMMdd") + "' ";
			// START and STOP are stored as four-digit HHmm text; "0930" is shown as "09:30".
			strSQL3 = " SELECT [ID] , ProjectName AS project , TaskName AS task , [DATE] as [date] ,   (SUBSTRING(START ,1,2)+':'+SUBSTRING(START,3,2)) AS start ,  (SUBSTRING(STOP ,1,2)+':'+SUBSTRING(STOP,3,2)) AS stop ,  TOTAL AS duration , cost,  wage, SHEET ,  STATUS , [DESC] as description FROM ( " + strSQL1 + " UNION ALL  " + strSQL2 + " )  DERIVEDTBL ORDER BY [date] , start ";

			return TWDatabase.ReadDataToReader(strSQL3);
		}

		public static DataTable GetAllTransForUser(string strUID, DateTime dtStart, DateTime dtStop)
		{
			DataTable dtTrans = new DataTable();
			// Column order is a contract: slots 0 to 10 are filled by position from the readers,
			// 11 and 12 are set below, 13 and 14 are computed, and 15 holds the status.
			dtTrans.Columns.Add("ID",System.Type.GetType("System.Object"));
			dtTrans.Columns.Add("project",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("task",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("date",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("start_v",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("stop_v",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("duration",System.Type.GetType("System.Double"));
			dtTrans.Columns.Add("description",System.Type.GetType("System.String"));

			dtTrans.Columns.Add("cost",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("wage",System.Type.GetType("System.String"));
			dtTrans.Columns.Add("SHEET",System.Type.GetType("System.Guid"));
			dtTrans.Columns.Add("edit",System.Type.GetType("System.Boolean"));
			dtTrans.Columns.Add("deletable",System.Type.GetType("System.Boolean"));

			dtTrans.Columns.Add("start",System.Type.GetType("System.String"));
			// start and stop are computed from start_v and stop_v, e.g. "1745" gives "17:45", so
			// their slots in values stay null.
			dtTrans.Columns["start"].Expression = "SUBSTRING(start_v ,1,2)+':'+SUBSTRING(start_v,3,2)";
			dtTrans.Columns.Add("stop",System.Type.GetType("System.String"));
			dtTrans.Columns["stop"].Expression = "SUBSTRING(stop_v ,1,2)+':'+SUBSTRING(stop_v,3,2)";
				
			dtTrans.Columns.Add("status",System.Type.GetType("System.String"));

			//
			// Add temporyary trans
			//
			SqlDataReader dr = Trans.GetTempTransForUser(strUID, dtStart, dtStop);
			int colCount = dtTrans.Columns.Count;
			object[] values;
			while(dr.Read())
			{				
				values = new object[colCount];
				// GetValues copies only as many slots as the reader has columns: 12 here, 10 for
				// committed entries. The rest stay null.
				dr.GetValues(values);

				bool bCanEditOrDel = true;
				try
				{
					// if sheet is null, then it should be editable.
					bCanEditOrDel = ((string) dr["STATUS"] != "U");
					values[15] = dr["STATUS"].ToString();
				}
				catch(Exception)
				{
					// sheet is null
					bCanEditOrDel = true;
				}
				
				// Slot 11 held STATUS from GetValues. It is replaced by the flag, and the status
				// is kept in slot 15.
				values[11] = bCanEditOrDel;
				values[12] = bCanEditOrDel;
				

				dtTrans.LoadDataRow(values, true);
			}
			dr.Close();

			//
			// Add committed trans
			//
			dr = Trans.GetTransForUser(strUID, dtStart, dtStop);
			while(dr.Read())
			{
				values = new object[colCount];
				dr.GetValues(values);

				// Committed entries are never editable or deletable and always show status "A".
				values[11] = false;
				values[12] = false;
				values[15] ="A";
				dtTrans.LoadDataRow(values, true);
			}
			dr.Close();

			dtTrans.DefaultView.ApplyDefaultSort = true;
			// The view sorts on the mm/dd/yyyy text of date.
			dtTrans.DefaultView.Sort = "date";
			return dtTrans;
		}

		/// <summary>
		/// Get all overtime
		/// </summary>
		/// <returns>All of overtime as SqlDataReader</returns>
		public static SqlDataReader GetAllOverTime()
		{
			// Only overtime rows with HIDE='F' are listed.
			string strSQL = "SELECT NAME,PRORATE FROM OVERTIME  WHERE HIDE='F' ";
			SqlDataReader dr = TWDatabase.ReadDataToReader(strSQL);	
			return dr;
		}

		/// <summary>
		/// Calculating the start time and stop time.use totals to 
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="strTransID"></param>
		/// <param name="date"></param>
		/// <param name="dTotal"></param>
		/// <param name="strStart"></param>
		/// <param name="strStop"></param>
		/// <param name="strDayStart">
		/// strStart and strStop input and output.
		/// strDayStart is for specify the start time for the day.
		/// </param>
		/// <returns></returns>
		public static int CalculateStartStop(string UserID, string strTransID, DateTime date, double dTotal, ref string strStart, ref string strStop, string strDayStart)
		{	
			//Find the highest Stop for Employee before transID
			string strSQL = "SELECT MAX(STOP) AS STOP FROM TEMPTRANS WHERE [DATE]='"+date.ToString("yyyyMMdd")+"' AND EMPLOYEE=" + UserID;
			
			if(strTransID!="")
			{	
				// Leaves out the entry being edited, so its own stop is not taken as the new
				// start. An empty id excludes nothing.
				strSQL+=" AND ID<>'"+strTransID+"' ";
			}
		
			//Get the max stop time
			object otmp = TWDatabase.ReadDataToObject(strSQL);
			// MAX over HHmm text is the latest stop because the values are fixed width. No entry
			// that day, or a failed query, yields "" and takes the day-start branch.
			string strMaxStop = (otmp == null) ? "" : (string)otmp;

			TimeSpan ts;
			DateTime dtStart;
			DateTime dtStop;
			
			//If there's a value in MaxStop we'll use it as Start
			if(strMaxStop!="")
			{
				
				// Minutes since midnight, e.g. "1730" gives 1050.
				double start_value = Convert.ToInt32(strMaxStop.Substring(0,2))*60+Convert.ToInt32(strMaxStop.Substring(2,2));
				double total_value = dTotal*60;

				// 1439 minutes is 23:59, so an entry may end at 23:59 but not later. For example,
				// 1050 plus 8 hours (480) is 1530, which returns the error.
				if (start_value + total_value >= 1439.1)
				{
					return CONSTANT.ERROR_TIMESHEET_TOOMUCHTIME;
				}

				// Only the time of day is used; ParseExact requires exactly four digits.
				dtStart = DateTime.ParseExact(strMaxStop,"HHmm",Thread.CurrentThread.CurrentCulture);
				// Whole hours plus the leftover minutes; seconds are dropped. 1.75 gives 1 h 45
				// min, and 0.01 h (0.6 min) gives zero.
				ts = new TimeSpan((int)dTotal,((int)(dTotal*60))%60,0);
				dtStop = dtStart + ts;

				strStart = strMaxStop;
				strStop = dtStop.ToString("HHmm");

				// 1 means success, with strStart and strStop written back.
				return 1;								
				
			}
			else
			{	
				//
				// Calulate Start Stop time based on day Start.
				//
				// strDayStart : 0000
				if (strDayStart == null || strDayStart == "")
				{
					// With no day start given, entries begin at midnight.
					strDayStart = "0000";
				}
				
				dtStart = DateTime.Parse(CommonFunction.InsertColon(strDayStart,true));

				ts = new TimeSpan((int)dTotal,((int)(dTotal*60))%60,0);
				dtStop = dtStart + ts;

				//if the start and stop is not same day, data error
				if(dtStop.DayOfYear != dtStart.DayOfYear)
				{
					return CONSTANT.ERROR_TIMESHEET_TOOMUCHTIME;		//Error				
				}
				else
				{
					strStart = dtStart.ToString("HHmm");
					strStop = dtStop.ToString("HHmm");
					return 1;
				}
			}

		}

		/// <summary>
		/// Update a temporary time entry.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sheet"></param>
		/// <param name="PID"></param>
		/// <param name="TID"></param>
		/// <param name="UID"></param>
		/// <param name="dtDate"></param>
		/// <param name="Start"></param>
		/// <param name="Stop"></param>
		/// <param name="Duration"></param>
		/// <param name="RATE"></param>
		/// <param name="COST"></param>
		/// <param name="DESC"></param>
		/// <param name="strDayStart">Start time of the day</param>
		/// <param name="bCTC">Whether to bill to client</param>
		/// <returns>1 on success, -1 if no SQL could be built, -10000 on database error</returns>
		public static int UpdateTimeSheet(Guid id,
			object sheet,
			string PID,
			string TID,
			string UID,
			System.DateTime dtDate,
			string Start,
			string Stop,
			string Duration,
			string RATE,
			string COST,
			string DESC,
			string strDayStart,
			bool bCTC)
		{
			string strSQL = GetSQLForTempTransUpdate(id,
				sheet,
				PID,
				TID,
				UID,
				dtDate,
				Start,
				Stop,
				Duration,
				RATE,
				COST,
				DESC,
				strDayStart,
				bCTC);
			// An empty SQL means the entry failed: zero duration, times that are not HHmm, too
			// much time, an overlap or a build error.
			if(strSQL=="" || strSQL==null)
			{
				return -1;
			}

			int iResult;
			SqlConnection conn =  TWDatabase.OpenDatabase();
			conn.Open();
			SqlCommand cmd	= new SqlCommand(strSQL, conn);
			// The update runs in its own transaction; a failure rolls it back and returns
			// ERROR_GENERAL.
			cmd.Transaction = conn.BeginTransaction();
			try
			{
				cmd.ExecuteNonQuery();							
				cmd.Transaction.Commit();
				iResult = 1;
			}
			catch (Exception)
			{
				cmd.Transaction.Rollback();	
				iResult = CONSTANT.ERROR_GENERAL;
			}
			finally
			{
				conn.Close();	
			}

			return iResult;
		}
		
		/// <summary>
		/// Get the SQL for update Timesheet
		/// Data error return Empty String
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sheet"></param>
		/// <param name="PID"></param>
		/// <param name="TID"></param>
		/// <param name="UID"></param>
		/// <param name="dtDate"></param>
		/// <param name="Start"></param>
		/// <param name="Stop"></param>
		/// <param name="Duration"></param>
		/// <param name="RATE"></param>
		/// <param name="COST"></param>
		/// <param name="DESC"></param>
		/// <param name="strDayStart"></param>
		/// <param name="bCTC"></param>
		/// <returns></returns>
		/// <remarks>
		/// Get the SQL for Update the Timesheet table.
		/// Update Trans Parameter id as Guid
		/// </remarks>
		public static string GetSQLForTempTransUpdate(Guid id,
			object sheet,
			string PID,
			string TID,
			string UID,
			System.DateTime dtDate,
			string Start,
			string Stop,
			string Duration,
			string RATE,
			string COST,
			string DESC,
			string strDayStart,
			bool bCTC)
		{
			// Parsed with the current culture and outside the try, so a non-numeric duration
			// throws to the caller.
			double dTotal = Convert.ToDouble(Duration);
			string strStart = Start;
			string strStop = Stop;

			// Zero hours is treated as invalid and yields "" rather than an update.
			if(dTotal==0)
			{
				return "";
			}

			if(Start == "" || Stop == "")
			{
				// If either time is missing, both are recalculated. The entry's own id is passed
				// so its current times are ignored.
				int result = Trans.CalculateStartStop(UID,id.ToString(),dtDate,dTotal,ref strStart,ref strStop, strDayStart);
				if(result != 1)
				{
					//there is error, do not proceed
					return "";
				}
			}
			else
			{
				try{
					// Parsed only to validate; anything that is not four HHmm digits, such as
					// "930", yields "".
					DateTime.ParseExact(strStart,"HHmm",Thread.CurrentThread.CurrentCulture);
					DateTime.ParseExact(strStop,"HHmm",Thread.CurrentThread.CurrentCulture);
				}
				catch(Exception)
				{
					return "";
				}
			}
			string strSQL;
			string strDesc;
			
			try
			{
				//
				// Data Check zone
				//
				if(!IsTimeSlotFree(UID,dtDate.ToString("yyyyMMdd"),strStart,strStop, id))
				{
					return "";//time overlap
				}


				strSQL = "UPDATE TEMPTRANS SET  ";
				// With sheet null, the SHEET column is left as it is.
				if(sheet!=null)
				{
					strSQL +="  SHEET = '"+sheet.ToString() + "'  , ";
				}

				// Invariant culture keeps the decimal point a dot whatever the server culture, so
				// TOTAL is written as 7.5, not "7,5". Without bCTC, the cost id is written as 1
				// whatever COST holds.
				strSQL +=" PROJECT = "+CommonFunction.SqlInteger(PID)+
					" , TASK = "+CommonFunction.SqlInteger(TID)+
					" , EMPLOYEE = "+CommonFunction.SqlInteger(UID)+
					" , [DATE] = '"+dtDate.ToString("yyyyMMdd")+"' "+
					" , START = '"+strStart+"'"+
					" , STOP = '"+strStop+"'"+
					" , TOTAL = "+ dTotal.ToString(CultureInfo.InvariantCulture) +
					" , OTCOSTID = " + ((bCTC)?CommonFunction.SqlInteger(COST):"1") +
					" , OTRATEID = " + CommonFunction.SqlInteger(RATE);

				//Add in DESC
				strDesc = DESC;
				//If description is empty put task description as default value
				if(strDesc.Trim() == "")
				{
					// A blank description takes the task's description; if that is null too, it
					// concatenates as an empty literal.
					strDesc = Trans.GetDefaultTaskDescription(Convert.ToInt32(TID));
				}
				if(strDesc != null)
				{
					strDesc = strDesc.Replace("'", "''");
				}
					
				strSQL += ", [DESC] = '" + strDesc + "' " + 
					" WHERE ID = '"+ id.ToString() +"' ;";
			
				return strSQL;
			}
			catch(Exception)
			{
				return strSQL = "";
			}
		}
		
		/// <summary>
		/// Builds the SQL to add a temporary time entry.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sheet"></param>
		/// <param name="PID"></param>
		/// <param name="TID"></param>
		/// <param name="UID"></param>
		/// <param name="dtDate"></param>
		/// <param name="Start"></param>
		/// <param name="Stop"></param>
		/// <param name="Duration"></param>
		/// <param name="RATE"></param>
		/// <param name="COST"></param>
		/// <param name="DESC"></param>
		/// <param name="strDayStart"></param>
		/// <param name="bCTC"></param>
		/// <returns></returns>
		public static string GetSQLForTempTimeSheetAdd(Guid id,
			Guid sheet,
			string PID,
			string TID,
			string UID,
			System.DateTime dtDate,
			string Start,
			string Stop,
			string Duration,
			string RATE,
			string COST,
			string DESC,
			string strDayStart,
			bool bCTC)
		{
			try
			{
				// This returns "" only for zero duration and null for every other failure, an
				// overlap included.
				double myDuration = Convert.ToDouble(Duration);

				if(myDuration == 0)
				{
					return "";
				}

				string strStart = Start;
				string strStop = Stop;

				//
				// Calculate start and stop
				//
				if(Start == "" || Stop == "")
				{
					// "" excludes no entry, so the new entry is stacked after the day's latest
					// stop.
					int result = Trans.CalculateStartStop(UID, "",dtDate,myDuration,ref strStart,ref strStop, strDayStart);
					if(result != 1)
					{
						return null;	//there is error, do not proceed
					}
				}
				
				DateTime dStart;
				if(strStart == "")
				{
					dStart = DateTime.ParseExact(strDayStart,"HHmm",Thread.CurrentThread.CurrentCulture);
				}
				else
				{
					dStart = DateTime.ParseExact(strStart,"HHmm",Thread.CurrentThread.CurrentCulture);
				}

				//
				// Calculate stop
				//
				if(strStop == "" && Duration == "")
				{
					return null;
				}
				DateTime dStop;
				if(strStop == "")
				{
					dStop = dStart+ new TimeSpan((long)(myDuration*10*1000*1000*60*60));
				}
				else
				{
					dStop = DateTime.ParseExact(strStop,"HHmm",Thread.CurrentThread.CurrentCulture);
				}			

				//
				// Rate calculations
				//
				int iProjectID = Convert.ToInt32(PID);
				int iTaskID = Convert.ToInt32(TID);
				int iEmployeeID = Convert.ToInt32(UID);
				//
				// Raw Price
				//
				int iComOTProRate= (RATE=="")?-1:Convert.ToInt32(RATE);
				int iCliOTProRate = (COST=="")?-1:Convert.ToInt32(COST);

				// This purpose of the temp trans is to for the bulk time.. SO WE NO NEED CALCULATE THE RATE
				string strSQL = GetSQLForTempTransInsert(sheet,iProjectID,iTaskID,iEmployeeID,dtDate,dStart,dStop,iComOTProRate,iCliOTProRate,DESC,id,bCTC);
				if(strSQL =="" || strSQL==null)
				{
					return null;
				}
							
				return strSQL;

			}
			catch(Exception)
			{
				return null;
			}
		}


			
		/// <summary>
		/// Add a temporary time entry for a user.
		/// Returns 1 on success, -1 if the entry could not be built (e.g. time overlap),
		/// -10000 on data error, or the error of the start/stop calculation.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sheet"></param>
		/// <param name="PID"></param>
		/// <param name="TID"></param>
		/// <param name="UID"></param>
		/// <param name="dtDate"></param>
		/// <param name="Start"></param>
		/// <param name="Stop"></param>
		/// <param name="Duration"></param>
		/// <param name="RATE"></param>
		/// <param name="COST"></param>
		/// <param name="DESC"></param>
		/// <param name="strDayStart"></param>		
		/// <param name="bCTC"></param>
		/// <returns></returns>
		public static int AddTempTimeSheet(Guid id,
			Guid sheet,
			string PID,
			string TID,
			string UID,
			System.DateTime dtDate,
			string Start,
			string Stop,
			string Duration,
			string RATE,
			string COST,
			string DESC,
			string strDayStart,
			bool bCTC)
		{
			try
			{
				double myDuration = Convert.ToDouble(Duration);
				
				if(myDuration == 0)
				{
					// Zero hours inserts nothing but still reports success.
					return 1;
				}

				string strStart = Start;
				string strStop = Stop;

				//
				// Calculate for Start Stop Time
				//
				if(Start == "" || Stop == "")
				{
					// On failure the start/stop code is returned unchanged, e.g.
					// ERROR_TIMESHEET_TOOMUCHTIME.
					int result = Trans.CalculateStartStop(UID, "",dtDate,myDuration,ref strStart,ref strStop, strDayStart);
					if(result != 1)
					{
						//there is error, do not proceed
						return result;	
					}
				}
				
				DateTime dStart;
				if(strStart == "")
				{
					dStart = DateTime.ParseExact(strDayStart,"HHmm", Thread.CurrentThread.CurrentCulture);
				}
				else
				{
					dStart = DateTime.ParseExact(strStart,"HHmm", Thread.CurrentThread.CurrentCulture);
				}

				//
				// Calculate for Stop
				//
				if(strStop == "" && Duration == "")
				{
					return CONSTANT.ERROR_GENERAL;
				}
				DateTime dStop;
				if(strStop == "")
				{
					dStop = dStart+ new TimeSpan((long)(myDuration*10*1000*1000*60*60));
				}
				else
				{
					dStop = DateTime.ParseExact(strStop,"HHmm", Thread.CurrentThread.CurrentCulture);
				}			

				//
				// Rate calculations
				//
				int iProjectID = Convert.ToInt32(PID);
				int iTaskID = Convert.ToInt32(TID);
				int iEmployeeID = Convert.ToInt32(UID);
				int iComOTProRate= (RATE=="")?-1:Convert.ToInt32(RATE);
				int iCliOTProRate = (COST=="")?-1:Convert.ToInt32(COST);

				//
				// Insert
				//
				string strSQL = GetSQLForTempTransInsert(sheet,iProjectID,iTaskID,iEmployeeID,dtDate,dStart,dStop,iComOTProRate,iCliOTProRate,DESC,id,bCTC);
				if(strSQL =="" || strSQL==null)
				{
					// Reached when GetSQLForTempTransInsert finds an overlap.
					return -1;//Framework Error
				}
						
				// Joins m_Transaction when it is set, as in UpdateBulkTime. The statement's IF
				// guard can skip the insert without an error, and this method still returns 1.
				TWDatabase.ExecuteSQL(strSQL);
				return 1;
			}
			catch(Exception)
			{
				return CONSTANT.ERROR_GENERAL;
			}
		}

			
		/// <summary>
		/// Add Timesheet Entry to the TRANS table
		/// </summary>
		/// <param name="iProjectID"></param>
		/// <param name="iTaskID"></param>
		/// <param name="UID"></param>
		/// <param name="iGroupID"></param>
		/// <param name="strDate"></param>
		/// <param name="strStart"></param>
		/// <param name="strStop"></param>
		/// <param name="dTotal"></param>
		/// <param name="strDesc"></param>
		/// <param name="bBilled"></param>
		/// <param name="bApproved"></param>
		/// <param name="dEmpRate"></param>
		/// <param name="dEmpCost"></param>
		/// <param name="dProRate"></param>
		/// <param name="dOTCost"></param>
		/// <param name="dOTRate"></param>
		/// <param name="iRateID"></param>
		/// <param name="iCostID"></param>
		/// <param name="iOTCostID"></param>
		/// <param name="iOTRateID"></param>
		/// <param name="bError"></param>
		/// <param name="bWasLinked"></param>
		/// <param name="strOutside"></param>
		/// <returns>The new id as string.</returns>
		public static string AddTimeSheet(int iProjectID, int iTaskID, string UID, int iGroupID, string strDate, string strStart, string strStop,
			double dTotal, string strDesc, bool bBilled, bool bApproved, double dEmpRate, double dEmpCost, double dProRate, double dOTCost, 
			double dOTRate, int iRateID, int iCostID, int iOTCostID, int iOTRateID,  bool bError, bool bWasLinked, string strOutside)
		
		{
			//Get the next unique id
			string strGUID = System.Convert.ToString(TWDatabase.GetNextID("TRANS"));
		
			//
			// Put values into the database
			//
			string strSQL = "INSERT INTO TRANS VALUES (" + 
				strGUID + " , " +
				iProjectID + " , " +
				iTaskID + " , " +
				UID + " , " +
				iGroupID + " ,'" +
				strDate + "' , '" +
				strStart + "' , '" +
				strStop + "' , " +
				dTotal.ToString(CultureInfo.InvariantCulture) + " , '" +
				strDesc.Replace("'", "''") + "' , 'T' , " +
				(bBilled?"'T','":"'F','") +
				(bApproved?"T',":"F',") +
				dEmpRate.ToString(CultureInfo.InvariantCulture) +" , " +
				dEmpCost.ToString(CultureInfo.InvariantCulture) + " , " +
				dProRate.ToString(CultureInfo.InvariantCulture) + " , " +
				dOTCost.ToString(CultureInfo.InvariantCulture) + " , " +
				dOTRate.ToString(CultureInfo.InvariantCulture) +	" , " +
				iRateID + " , " +
				iCostID + " , " +
				iOTCostID + " , " +
				iOTRateID +
				(bError?",'T','":",'F','") +
				(bWasLinked?"T','":"F','") +
				strOutside + "')";
			
			//
			// Execute SQL
			//
			TWDatabase.ExecuteSQL(strSQL);
			// The id is the NEXTID value. It is used as the TRANS key and, in SubmitApprovedTime,
			// as the owner of the copied custom fields. The VALUES list is positional, so it
			// follows the TRANS column order.
			return strGUID;
		}
		
		/// <summary>
		/// Delete a time entry
		/// </summary>
		/// <param name="id">Guid transaction id.</param>
		/// <param name="guidSheetID">Guid sheet id.</param>
		public static void DeleteTempTimesheet(Guid id, Guid guidSheetID)
		{			
			//
			// Generate SQL
			//
			string strSQL = GetSQLForTempTransDelete(id, guidSheetID);
			
			//
			// Delete Timesheet Entry from TEMPTRANS, delete unused Sheets, delete custom fields.
			//			
			TWDatabase.ExecuteSQL(strSQL);
		}
		
		/// <summary>
		/// This function updates all the error values in TEMPTRANS back to false for a UID and date then checks for overlapping times
		/// </summary>
		/// <param name="UID"></param>
		/// <param name="strDate"></param>
		public static void CheckForErrors(string UID, string strDate)
		{
			
			//
			// Reset the error status to false so we can detect overlap problems
			//			
			string strSQL = "UPDATE TEMPTRANS SET ERROR='F' WHERE [EMPLOYEE]=" + UID + " AND [DATE]='" + strDate + "'";
			// Flags are cleared first, so an entry fixed since the last check loses its flag.
			TWDatabase.ExecuteSQL(strSQL);
			
			//
			// Check Overlapping time. no overlap tolerance. may not work 24 hour
			//
			strSQL = "SELECT ID,START,STOP FROM TEMPTRANS WHERE EMPLOYEE=" + UID + " AND [DATE]='" + strDate + "'   ORDER BY START";
			SqlDataReader ts = TWDatabase.ReadDataToReader(strSQL);
			
			string strStart = "";
			string strEnd = "";
			string strStartL = "";
			string strEndL = "";
			// Rows come ordered by START, and fixed-width HHmm text sorts chronologically. Each
			// row is compared only with the row before it, e.g. 0900-1000 followed by 0930-1100
			// flags the second.
			while(ts.Read())
			{
				strStart = ts.IsDBNull(1)?"":ts.GetString(1);
				strEnd = ts.IsDBNull(2)?"":ts.GetString(2);		

				// An empty previous start means no row has been seen yet; a row with a NULL START
				// resets the comparison the same way.
				if(strStartL=="")
				{
					strStartL = strStart;
					strEndL = strEnd;
				}
				else if(strStartL.CompareTo(strStart)>0 || strEndL.CompareTo(strStart)>0) 
				{
					//Error found the end is later than the next start
					strSQL = "UPDATE TEMPTRANS SET ERROR='T' WHERE [ID]='" + ts.GetGuid(0).ToString() + "'";
					TWDatabase.ExecuteSQL(strSQL);					
					
					//Prepare for next run
					strStartL = strStart;
					strEndL = strEnd;
					
				}
				else
				{
					strStartL = strStart;
					strEndL = strEnd;				
				}
				
				
			}
			ts.Close();
		}
			
		/**
		 * @name		GetTransWorkflowIDForEmployee
		 * @desc	    Retrieve trabsaction workflow id for the employee
		 * @args		UID
		 * @return		int transaction workflow id for the employee
		 */		
		private static int GetTransWorkflowIDForEmployee(string UID)
		{
			string strSQL = "SELECT TRAWORKFLOW FROM EMPLOYEE WHERE ID=" + UID;			
			object o = TWDatabase.ReadDataToObject(strSQL);
			// 0 when the employee has no row, the column is NULL or the query fails.
			if(o != null)
				return (int)o;
			else
				return 0;
		}

		private static int GetActExpWorkflowIDForEmployee(string UID)
		{
			string strSQL = "SELECT EXPWORKFLOW FROM EMPLOYEE WHERE ID=" + UID;			
			object o = TWDatabase.ReadDataToObject(strSQL);
			if(o != null)
				return (int)o;
			else
				return 0;
		}


		/// <summary>
		/// Goes through the TempTimeSheet and adds the entries to the timesheet. This function already does its own calc rates.
		/// </summary>
		/// <param name="UID">User ID</param>
		/// <param name="START">Start Date "yyyymmdd"</param>
		/// <param name="STOP">Stop Date "yyyymmdd"</param>
		/// <param name="strGUID">Approval Sheet ID for specific range from Start To Stop</param>
		/// <returns></returns>
		public static int SubmitApprovedTime(string UID, string START, string STOP, string strGUID)
		{
			string strSQL;

			//Start Database connection here
			SqlConnection conn = TWDatabase.OpenDatabase();

			//
			// Retrieve group, wage, charge, rate data
			//
			SqlDataReader trd = GetGroupWageChargeFromEmployee(conn,UID);
			// Only the first row is read; a NULL group, wage, charge or rate amount makes its cast
			// throw.
			trd.Read();
			int iGroup = (int)trd["GROUP"];
			int iCost = (int)trd["WAGE"];
			double dCost = (double)trd["COST"];
			int iRate = (int)trd["CHARGE"];
			double dRate = (double)trd["RATE"];
			trd.Close();

			// START and STOP here are yyyymmdd date strings compared with DATE. Only entries on
			// the given sheet are copied.
			strSQL = "SELECT *,OVERTIME.PRORATE AS COMPRO,  OVERTIME_1.PRORATE AS CLIPRO FROM TEMPTRANS  LEFT OUTER JOIN OVERTIME ON  OVERTIME.ID=OTCOSTID  LEFT OUTER JOIN OVERTIME OVERTIME_1 ON  OVERTIME_1.ID=OTRATEID  WHERE EMPLOYEE=" + UID + " AND SHEET='"+strGUID+"' AND DATE>='" + START + "' AND DATE<='" + STOP + "'";			
			trd = TWDatabase.ReadDataToReader(strSQL);
			while(trd.Read())
			{
				string start = trd.GetString(trd.GetOrdinal("START"));
				string stop = trd.GetString(trd.GetOrdinal("STOP"));				
				string strDesc = trd.GetString(trd.GetOrdinal("DESC"));		
				int iProjID = trd.GetInt32(trd.GetOrdinal("PROJECT"));
				int iTaskID = trd.GetInt32(trd.GetOrdinal("TASK"));
				int iOTCost = trd.GetInt32(trd.GetOrdinal("OTCOSTID"));
				int iOTRate = trd.GetInt32(trd.GetOrdinal("OTRATEID"));
				double dCompRate = trd.IsDBNull(trd.GetOrdinal("COMPRO")) ? 0 : trd.GetDouble(trd.GetOrdinal("COMPRO"));
				double dCliRate = trd.IsDBNull(trd.GetOrdinal("CLIPRO")) ? 0 : trd.GetDouble(trd.GetOrdinal("CLIPRO"));

				//
				//calculate total
				//
				string strTime = trd.GetString(trd.GetOrdinal("START"));
				// Minutes since midnight are scaled by 1E7 ticks, which gives one second per
				// minute: "0930" gives 570 s. Between 0900 and 1030 that is 90 s, and 90 / 60
				// gives 1.5 hours.
				long timeLong = (Convert.ToInt32(strTime.Substring(0,2))*60+Convert.ToInt32(strTime.Substring(2,2)))*(long)1E7;
				DateTime dtStart = new DateTime(timeLong);
				
				strTime = trd.GetString(trd.GetOrdinal("STOP"));
				timeLong = (Convert.ToInt32(strTime.Substring(0,2))*60+Convert.ToInt32(strTime.Substring(2,2)))*(long)1E7;
				DateTime dtStop = new DateTime(timeLong);

				double dTotal = dtStop.Subtract(dtStart).TotalSeconds / 60;	// hours: the times above hold minutes as seconds
												
				//
				// Calculate ProRate
				//
				SqlDataReader st = GetUserOverridesForEstimate(iProjID, UID,iTaskID);
				// Without an ASSIGN row, the pro-rate is 0 and the employee's rates apply. With
				// several rows, the last one read wins. Entries are then stored as approved and
				// not billed.
				double dProRate = 0;
				while(st.Read())
				{
					dProRate = st.GetDouble(st.GetOrdinal("PRORATE"));
					dRate = st.GetDouble(st.GetOrdinal("EMPRATE"));
					dCost = st.GetDouble(st.GetOrdinal("EMPCOST"));
				}
				st.Close();			
				
				//
				// Add Timesheet
				//
				string strGUIDNEW = AddTimeSheet(iProjID, iTaskID, UID, iGroup,
					trd.GetDateTime(trd.GetOrdinal("DATE")).ToString("yyyyMMdd"),
					start, stop, dTotal, strDesc, false, true,
					dRate, dCost, dProRate, dCompRate, dCliRate,
					iRate, iCost, iOTCost, iOTRate, false, false, "");

				//
				// Generate custom fields
				//
				strSQL = "SELECT NAME,VALUE FROM TEMPCUSTOM WHERE ID='" + trd["ID"] + "'";
				// Custom fields are copied from TEMPCUSTOM, keyed by the temporary GUID, to
				// CUSTOM, keyed by the new TRANS id, with type 'M'.
				SqlDataReader trc = TWDatabase.ReadDataToReader(strSQL);
				while(trc.Read())
				{
					// Each copied field takes its own NEXTID value.
					int iNextID = TWDatabase.GetNextID("CUSTOM");
					strSQL = "INSERT INTO CUSTOM VALUES (" + iNextID + "," + strGUIDNEW + ",'M','" + trc.GetString(trc.GetOrdinal("NAME")).Replace("'", "''") + "','" + trc.GetString(trc.GetOrdinal("VALUE")).Replace("'", "''") + "'); ";						
					TWDatabase.ExecuteSQL(strSQL);
				}
				trc.Close();
			}
			trd.Close();
			conn.Close();	

			// Always 1; failures surface as exceptions.
			return 1;

		}
		
		/// <summary>
		/// Return the the information pertinant to the employee from the data base
		/// </summary>
		/// <param name="sqlCon"></param>
		/// <param name="UID"></param>
		/// <returns></returns>
		public static SqlDataReader GetGroupWageChargeFromEmployee(SqlConnection sqlCon, string UID)
		{
			// CHARGE joins to the amount returned as RATE, and WAGE to the one returned as COST.
			// With no matching rate row, the amount is NULL.
			string strSQL = "SELECT [GROUP], WAGE, CHARGE, RATE.AMOUNT AS RATE,RATE_1.AMOUNT AS COST  FROM EMPLOYEE LEFT OUTER JOIN " +
					" RATE ON RATE.ID = CHARGE  LEFT OUTER JOIN RATE RATE_1  ON RATE_1.ID= WAGE  WHERE EMPLOYEE.ID=" + UID;
			SqlDataReader trd = TWDatabase.ReadDataToReader(strSQL);
			return trd;
		}

		/// <summary>
		/// Get user overrides for a given task if any exist
		/// </summary>
		/// <param name="iProjectID"></param>
		/// <param name="UID"></param>
		/// <param name="iTaskID"></param>
		/// <returns></returns>
		public static SqlDataReader GetUserOverridesForEstimate(int iProjectID, string UID, int iTaskID)
		{
			//Get the proraties if users overrides them
			string strSQL ="SELECT PRORATE,EMPRATE,EMPCOST FROM ASSIGN WHERE PROJECT=" + iProjectID + " AND EMPLOYEE=" + UID + " AND TASK=" + iTaskID ;
			SqlDataReader st = TWDatabase.ReadDataToReader(strSQL);
			return st;
		}

		/// <summary>
		/// Retrieve a timesheet entry from the database.
		/// TemTrans table filed mapping for class TransInfo
		/// </summary>
		/// <param name="TID">GUID id as string</param>
		/// <returns>SqlDataReader has retrived Sql result from TEMPTRANS</returns>
		public static SqlDataReader GetTempTransFromTransID(string TID)
		{
			string strSQL = "SELECT * FROM TEMPTRANS WHERE [ID]= '" + TID + "'" ;			
			SqlDataReader trs = TWDatabase.ReadDataToReader(strSQL);
			return trs;
		}

		/// <summary>
		/// Retrieve a timesheet entry from the database.
		/// Trans Table Filed mapping for class TransInfo
		/// </summary>
		/// <param name="TID">GUID id as string</param>
		/// <returns>SqlDataReader has retrived Sql result from TRANS</returns>
		public static SqlDataReader GetTransFromTransID(string TID)
		{
			string strSQL = "SELECT * FROM TRANS WHERE [ID]= '" + TID + "'" ;			
			SqlDataReader trs = TWDatabase.ReadDataToReader(strSQL);
			return trs;
		}

		/// <summary>
		/// Retrieved a timesheet to update for user
		/// </summary>
		/// <param name="UID"></param>
		/// <param name="dtStart"></param>
		/// <param name="dtStop"></param>
		/// <returns></returns>
		public static DataTable GetBulkTimesheetRS(string UID, DateTime dtStart, DateTime dtStop)
		{
			//
			// Explore all need transaction and group by project 
			//
			string strSQL1, strSQL2, strSQL3;
			strSQL1 = "SELECT PROJECT,TASK,PROJECT.NAME AS PRONAME,  TASK.NAME AS TASNAME FROM (TEMPTRANS LEFT OUTER JOIN " +
						 " PROJECT ON TEMPTRANS.PROJECT=PROJECT.ID) LEFT OUTER JOIN " +
						 " TASK ON TEMPTRANS.TASK=TASK.ID WHERE EMPLOYEE=" + UID + " AND DATE>='" + dtStart.ToString("yyyyMMdd") + "' " +
						" AND DATE<='" + dtStop.ToString("yyyyMMdd") + "' " + 
						" GROUP BY PROJECT,PROJECT.NAME,TASK,TASK.NAME ";
			strSQL2 = "SELECT PROJECT,TASK,PROJECT.NAME AS PRONAME,  TASK.NAME AS TASNAME FROM (TRANS LEFT OUTER JOIN " +
						" PROJECT ON TRANS.PROJECT=PROJECT.ID) LEFT OUTER JOIN " +
						" TASK ON TRANS.TASK=TASK.ID WHERE EMPLOYEE=" + UID + " AND DATE>='" + dtStart.ToString("yyyyMMdd") + "'  AND DATE<='" + dtStop.ToString("yyyyMMdd") + "' " +
						" GROUP BY PROJECT,PROJECT.NAME,TASK,TASK.NAME ";
			// UNION ALL followed by GROUP BY yields each project/task pair once, whether it
			// appears in temporary entries, committed ones or both. Pairs are ordered by project
			// and task name.
			strSQL3 = " SELECT PROJECT,TASK,PRONAME,TASNAME FROM ( " + strSQL1 + " UNION  ALL " + strSQL2 + " ) DERIVEDTBL GROUP BY PROJECT,PRONAME,TASK,TASNAME " +
				" ORDER BY PRONAME , TASNAME " ;
			SqlDataReader trp = TWDatabase.ReadDataToReader( strSQL3 );

			ArrayList arrTime = new ArrayList();
			CBulkTime cbt;
			//
			// Add All Combonation of project and task for each day
			//
			while(trp.Read())
			{
				DateTime dtTime;
				// One entry per pair per day, both ends inclusive: 3 pairs over 7 days give 21.
				// Dates are stored as yyyyMMdd, so the matching below needs dtStart at midnight.
				for(dtTime = dtStart;dtTime<=dtStop;dtTime = dtTime.AddDays(1))
				{
					cbt = new CBulkTime();
					cbt.m_dDate = dtTime;
					// A NULL project or task becomes -1, and rows are matched on the same -1
					// below.
					cbt.m_iProjectID = trp.IsDBNull(trp.GetOrdinal("PROJECT"))?-1:trp.GetInt32(trp.GetOrdinal("PROJECT"));
					cbt.m_sProjectName = trp.IsDBNull(trp.GetOrdinal("PRONAME"))?"":trp.GetString(trp.GetOrdinal("PRONAME"));
					cbt.m_iTaskID =trp.IsDBNull(trp.GetOrdinal("TASK"))?-1:trp.GetInt32(trp.GetOrdinal("TASK"));
					cbt.m_sTaskName = trp.IsDBNull(trp.GetOrdinal("TASNAME"))?"":trp.GetString(trp.GetOrdinal("TASNAME"));
					
					arrTime.Add(cbt);
				}

			}
			trp.Close();		
		
			DataTable table = new DataTable("BulkTimeTable");
			table.Columns.Add("DATE",typeof(System.DateTime));
			table.Columns.Add("PROJECT",typeof(int));
			table.Columns.Add("PRONAME",typeof(string));
			table.Columns.Add("TASK",typeof(int));
			table.Columns.Add("TASNAME",typeof(string));
			table.Columns.Add("TOTAL",typeof(double));
			table.Columns.Add("EDITABLE",typeof(bool));
			table.Columns.Add("DESC",typeof(string));
			table.Columns.Add("CUSTOMFILEDS",typeof(string));
			table.Columns.Add("OTCOSTID",typeof(int));
			table.Columns.Add("OTRATEID",typeof(int));
			
			strSQL1 = "SELECT TEMPTRANS.[DATE],TEMPTRANS.TOTAL,TEMPTRANS.PROJECT, TEMPTRANS.TASK,TEMPTRANS.SHEET,SHEET.STATUS , TEMPTRANS.[DESC] , CAST(TEMPTRANS.[ID] AS sql_variant) AS [ID]   , TEMPTRANS.OTCOSTID , TEMPTRANS.OTRATEID " + 
				" FROM TEMPTRANS LEFT OUTER JOIN SHEET  ON TEMPTRANS.SHEET=SHEET.ID " +
				" WHERE TEMPTRANS.EMPLOYEE = " + UID +" AND TEMPTRANS.[DATE]>='" + dtStart.ToString("yyyyMMdd") + "'" + 
				" AND TEMPTRANS.[DATE]<='" + dtStop.ToString("yyyyMMdd") + "'";

			// Committed rows carry status 'U', so any committed entry locks its whole date the
			// same way a submitted sheet does.
			strSQL2 = "SELECT TRANS.[DATE],TRANS.TOTAL,TRANS.PROJECT, TRANS.TASK, '{00000000-0000-0000-0000-000000000000}' AS SHEET,'U' AS STATUS " +
				 " , TRANS.[DESC] ,  'AAA' AS [ID]   , TRANS.OTCOSTID , TRANS.OTRATEID " + 
				" FROM TRANS  WHERE TRANS.EMPLOYEE = " + UID +" AND TRANS.[DATE]>='" + dtStart.ToString("yyyyMMdd") + "'" +
				" AND TRANS.[DATE]<='" + dtStop.ToString("yyyyMMdd") + "'";

			strSQL3 = " SELECT [DATE],TOTAL,PROJECT,TASK,SHEET,STATUS , [DESC] , [ID] , OTRATEID , OTCOSTID " + 
				" FROM ( " +
				strSQL1 + " UNION ALL " + strSQL2 + " )"  +
				" DERIVEDTBL";

			SqlDataReader trd = TWDatabase.ReadDataToReader(strSQL3);
			int iProID;
			int iTAID;
			DateTime dDate;
			while(trd.Read())
			{
				iProID = trd.IsDBNull(trd.GetOrdinal("PROJECT"))?-1:(int)trd["PROJECT"];
				iTAID = trd.IsDBNull(trd.GetOrdinal("TASK"))?-1:(int)trd["TASK"];
				dDate =  trd.IsDBNull(trd.GetOrdinal("DATE"))?DateTime.Today:(DateTime)trd["DATE"];

				foreach(CBulkTime cb in arrTime)
				{
					if((cb.m_dDate == dDate )&&(cb.m_iProjectID == iProID)&&(cb.m_iTaskID == iTAID))
					{
						// A submitted row locks every pair on its date, not only its own.
						if(cb.m_bEditable==true)
						{
							if(!trd.IsDBNull(trd.GetOrdinal("STATUS")) && trd.GetString(trd.GetOrdinal("STATUS"))=="U")
							{
								cb.m_bEditable = false;
								foreach(CBulkTime cb1 in arrTime)
								{
									// disable timesheet editing for a date if one task's timesheet containing submitted timesheet 
									if(cb1.m_dDate == cb.m_dDate)//for current date
									{
										cb1.m_bEditable = false;								
									}
								}
							}
						}
						
						// Hours from every matching row, temporary and committed, are summed.
						cb.m_dTotal+=trd.IsDBNull(trd.GetOrdinal("TOTAL"))?0:trd.GetDouble(trd.GetOrdinal("TOTAL"));
						
						// Only the first non-empty description and custom field text are kept.
						if((cb.m_strDesc == null)||(cb.m_strDesc == ""))
						{
							if(!trd.IsDBNull(trd.GetOrdinal("DESC")))
							{
								cb.m_strDesc += trd["DESC"].ToString();
							}
						}

						if((cb.m_strCustomFields == null)||(cb.m_strCustomFields == ""))
						{
							if(!trd.IsDBNull(trd.GetOrdinal("ID")))
							{
								cb.m_strCustomFields+=Preference.GetCustomFields(trd["ID"].ToString(),"M");
							}
						}

						// 0 means unset; the first non-null id read is kept.
						if(cb.m_iCOSTID==0 && !trd.IsDBNull(trd.GetOrdinal("OTCOSTID")))
						{
							cb.m_iCOSTID = (int)trd["OTCOSTID"];
						}
						if(cb.m_iRATEID ==0 && !trd.IsDBNull(trd.GetOrdinal("OTRATEID")))
						{
							cb.m_iRATEID = (int)trd["OTRATEID"];
						}
						// Date, project and task identify one entry, so the search stops at the
						// first match.
						break;
					}

				}
			}
			foreach(CBulkTime cb in arrTime)
			{
				table.LoadDataRow(cb.GetAllObjects(),false);
			}
			trd.Close();
			return table;
		}

		private static string GetDefaultTaskDescription(int iTask)
		{
			string strSQL =  " SELECT [DESC] FROM TASK WHERE ID=" + iTask.ToString() ;
			return (string)TWDatabase.ReadDataToObject(strSQL);
		}

		/// <summary>
		/// Update changes from the datatable this also adds and removes as needed.
		/// Returns 1 on success; on failure returns -1, -2 or -3 depending on the stage that failed.
		/// </summary>
		/// <param name="UID"></param>
		/// <param name="table"></param>
		/// <param name="dtStart"></param>
		/// <param name="strDayStart">Start time of the day</param>
		/// <returns></returns>
		public static int UpdateBulkTime(string UID,DataTable table, DateTime dtStart, string strDayStart)
		{
			int result = CONSTANT.ERROR_GENERAL;
			string strSQL = "";
			// Seven days inclusive, matching the day0 to day6 columns of the table.
			DateTime dtStop = dtStart.AddDays(6);

			//
			// Find Out if overlap
			//
			strSQL = "SELECT DATE FROM TEMPTRANS LEFT OUTER JOIN SHEET   ON (TEMPTRANS.SHEET=SHEET.ID)  WHERE [DATE]>='" 
				+ dtStart.ToString("yyyyMMdd") + "' " 
				+ " AND [DATE]<='" + dtStop.ToString("yyyyMMdd") +"' "
				+ " AND TEMPTRANS.EMPLOYEE=" + UID 
				+ " AND  (SHEET.STATUS ='U' )  GROUP BY DATE";

			SqlConnection conn = TWDatabase.OpenDatabase();
			conn.Open();		
			SqlCommand cmd	= new SqlCommand();
			// The command has no connection of its own; it only carries the transaction, and conn
			// is closed in the finally.
			cmd.Transaction = conn.BeginTransaction();
			TWDatabase.m_Transaction = cmd.Transaction;	// the deletes and adds below run in it
			
			try
			{
				// result is updated before each stage, so the catch returns the code of the stage
				// that failed.
				result = CONSTANT.ERROR_BULKTIME_DELETE_DATE_NOSEND;	
				// This query runs through ReadDataToReader on a separate connection, outside the
				// transaction.
				SqlDataReader drSubmittedDates = TWDatabase.ReadDataToReader(strSQL);
				//
				// Delete existing temp trans that are for a for a UID between DtStart - DtStop
				//
				string strOldSQL = "DELETE FROM TEMPTRANS WHERE EMPLOYEE=" + UID +  
									" AND [DATE]>='" + dtStart.ToString("yyyyMMdd") + "'" +
									"  AND [DATE]<='" + dtStop.ToString("yyyyMMdd") +"' ";
									
				while(drSubmittedDates.Read())
				{
					// Dates holding a submitted ('U') sheet are excluded from the wipe, so their
					// entries survive.
					strOldSQL += " AND [DATE] <> '" + drSubmittedDates.GetDateTime(0).ToString("yyyyMMdd") +"' ";
				}
				drSubmittedDates.Close();
				TWDatabase.ExecuteSQL(strOldSQL);

				//
				// Delete temp trans that come from the deleted rows of the table
				//
				strSQL = "";
				result = CONSTANT.ERROR_BULKTIME_DELETE_FLAGGED;
				foreach(DataRow dr in table.Rows)
				{
					if((bool)dr["delete"]) 
					{
						// A row flagged for deletion removes its project/task for the whole week,
						// submitted dates included.
						strSQL += " DELETE FROM TEMPTRANS  WHERE EMPLOYEE=" + UID + 
									" AND DATE>= '" + dtStart.ToString("yyyyMMdd") + "'  AND DATE<= '" + dtStop.ToString("yyyyMMdd") + "' " +
									" AND PROJECT =" + dr["project"].ToString() +
									" AND TASK =" + dr["task"].ToString() + " ; " ;
					}
				}
				if(strSQL!="")
				{
					TWDatabase.ExecuteSQL(strSQL);
				}

				//
				// SQL rows of the datatable into the database
				//
				result = CONSTANT.ERROR_BULKTIME_UPDATE;
				strSQL ="";
				foreach(DataRow dr in table.Rows)
				{
					if((bool)dr["delete"]== false)
					{
						// Each table row holds seven days of cells named with the day index: day,
						// date, editable, otrateid, otcostid, description and customfields.
						for(int i=0;i<7;i++)
						{
							// Non-editable cells and cells with zero hours add nothing.
							if((bool)dr["editable"+i]== true && (double)dr["day"+i]!=0)// for new version , if editable and not time 0 then add time
							{
								Guid guidNew = Guid.NewGuid();
								// Empty start and stop stack each entry after the day's latest
								// stop. Because ReadDataToObject and ExecuteSQL join
								// m_Transaction, those lookups see the rows already deleted and
								// added here.
								int iresult = AddTempTimeSheet(guidNew,
									Guid.Empty,
									dr["project"].ToString(),
									dr["task"].ToString(),
									UID,
									(DateTime)dr["date"+i],
									"",
									"",
									dr["day"+i].ToString(),
									dr["otrateid"+i].ToString(),
									dr["otcostid"+i].ToString(),
									dr["description"+i].ToString().Trim()==""?
									GetDefaultTaskDescription((int)dr["task"])://default
									dr["description"+i].ToString().Trim(),
									strDayStart, 
									true);

								// Any failure throws, so the transaction rolls back.
								if(iresult != 1 || AddCustomInBulk(guidNew.ToString(), "M", dr["customfields"+i].ToString()) != 1) throw new Exception();

								
							}
						}
					}					
				}

				cmd.Transaction.Commit();
			}
			catch(Exception)
			{
				cmd.Transaction.Rollback();
				return result;	
			}
			finally
			{
				// Cleared on every path so later calls on this thread do not pick up a finished
				// transaction.
				TWDatabase.m_Transaction = null;
				conn.Close();	
			}
			return 1;
		}


		/// <summary>
		/// Builds the SQL that counts the entries overlapping the given time slot
		/// </summary>
		/// <param name="strDate"></param>
		/// <param name="strStart"></param>
		/// <param name="strStop"></param>
		/// <param name="strUID"></param>
		/// <param name="sTable">table name can be used "TRANS" "TEMPTRANS"</param>
		/// <param name="oGuid">id of object surpressed in quering</param>
		/// <returns>returns sql string</returns>
		private static string GetSQLForTransOverlapCheck(string strDate, string strStart, string strStop, string strUID, string sTable, object oGuid)
		{	
			//
			// Check Overlapping time: the slot and an existing entry share some time
			//
			string strSQL = "";//return empty string;
			// COUNT(START) skips rows with a NULL START.
			strSQL = "SELECT COUNT(START)";
			strSQL +=" FROM ";
			strSQL +=sTable;
			strSQL +=" WHERE DATE='";
			strSQL +=strDate;
			strSQL+="' AND EMPLOYEE="+strUID;
			// An overlap means an existing entry starts before the new stop and stops after the
			// new start; touching ends pass. Existing 0900-1000 and new 1000-1100 do not overlap,
			// because '1000'<'1000' is false.
			strSQL+=" AND '"+strStart;
			strSQL+="'<STOP AND '"+strStop;
			strSQL+="'>START";

			// When an entry is edited, its own row is left out.
			if(oGuid != null)
			{
				strSQL+=" AND ID <>'"+oGuid.ToString()+"' ";
			}

			return strSQL;
		}


		/// <summary>
		/// Result is true if no time overlap
		/// </summary>
		/// <param name="UID"></param>
		/// <param name="strDate"></param>
		/// <param name="strStart"></param>
		/// <param name="strStop"></param>
		/// <param name="id"></param>
		public static bool IsTimeSlotFree(string UID , string strDate, string strStart, string strStop, object id)
		{	
			string strSQL = "";
			//build SQL for overlap cjecking in temptrans
			strSQL = GetSQLForTransOverlapCheck(strDate, strStart, strStop, UID, "TEMPTRANS", id);
			
			// Only TEMPTRANS is checked. A failed query returns null, and the cast then throws.
			if((int)TWDatabase.ReadDataToObject(strSQL)==0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Check time so that it is legal.
		/// Result is true if no time overlap with temporary and committed entries.
		/// </summary>
		/// <param name="UID"></param>
		/// <param name="strDate"></param>
		/// <param name="strStart"></param>
		/// <param name="strStop"></param>
		/// <param name="id">string or Guid type input.</param>
		public static bool IsTimeSlotFreeInTempAndTrans(string UID , string strDate, string strStart, string strStop, object id)
		{	
			SqlConnection conn = TWDatabase.OpenDatabase();
			string strSQL =  " SELECT START,STOP FROM TEMPTRANS WHERE  EMPLOYEE=" + UID + " AND [DATE]='" + strDate + "' " ;
			if (id!=null)
			{
				strSQL+=" AND ID<> '"+id.ToString()+"' ";
			}
			strSQL+=" ORDER BY START" ;
			
			//
			// Check for overlap in current values in the temporary table
			//
			SqlDataReader reader = TWDatabase.ReadDataToReader(strSQL);	
			// Temporary entries are checked first; the id exclusion applies only to them.
			if(!CheckOverlap(reader, strStart, strStop)) 
			{
				reader.Close();
				conn.Close();
				return false;
			}
			reader.Close();

			//
			// Check for overlap in committed values
			//
			strSQL =  " SELECT START,STOP FROM TRANS WHERE  EMPLOYEE=" + UID + " AND [DATE]='" +  strDate +"'";
			strSQL+=" ORDER BY START " ;
			reader = TWDatabase.ReadDataToReader(strSQL);	
			bool brtn = CheckOverlap(reader, strStart, strStop);
			reader.Close();
			conn.Close();
			return brtn;
		}

		/// <summary>
		/// Check Overlap times to see if the give time overlaps with the reader's results.
		/// db not closed
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="strStart"></param>
		/// <param name="strStop"></param>
		/// <returns>Return true if check pass. </returns>
		private static bool CheckOverlap(SqlDataReader reader, string strStart, string strStop)
		{
			string strStart2 = "";
			string strStop2 = "";
			string strStopL = "";
			int transIndex = 0;
			
			try{
			// Rows must come ordered by START, and the HHmm text is compared as strings. The slot
			// must end by the start of the first entry that starts at or after it, and begin no
			// earlier than the stop of the entry before that. With entries 0800-0900 and
			// 1000-1100, 0900-1000 passes and 0830-0930 fails.
			while(reader.Read())
			{
				strStart2 = reader.GetString(0);
				strStop2 = reader.GetString(1);
				//
				// If first entry
				//
				if(transIndex == 0)
				{
					strStopL = strStop2;
					// test slot starts before the first entry
					if(strStart.CompareTo(strStart2)<=0) 
					{	
						// stop <= start2, no overlap
						if(strStop.CompareTo(strStart2)<=0) break;	
						
						// overlap
						return false;
					}
					transIndex++;
				}
				//
				// Not First entry
				//
				else
				{
					// test slot starts before this entry
					if(strStart2.CompareTo(strStart)>=0)
					{	
						// starts before the last entry's stop
						if(strStart.CompareTo(strStopL) < 0) return false;
						
						// stops before this entry starts, no overlap
						if(strStop.CompareTo(strStart2)<=0) return true;	
						
						return false;
					}
					strStopL = strStop2;
					transIndex++;
				}

			}
			// if this is the first run, pass
			if(transIndex == 0) return true;
			
			// only one entry before the test slot
			if(transIndex==1) return (strStart.CompareTo(strStop2)>=0);

			// test slot after all entries, check the last stop
			if(strStop2.CompareTo(strStart) > 0) return false;
			else return true;
			
			}catch(Exception)
			{
				// A NULL START or STOP makes GetString throw, which counts as an overlap.
				return false;
			}
			
		}
		#endregion(Public Routines)

		#region SQL creator 
		/// <summary>
		/// Creates the insert statement to add entry to tempTransaction rable.
		/// </summary>
		/// <param name="guidSheetID"></param>
		/// <param name="iProjectID"></param>
		/// <param name="iTaskID"></param>
		/// <param name="iEmployeeID"></param>
		/// <param name="dDate"></param>
		/// <param name="dStart"></param>
		/// <param name="dStop"></param>
		/// <param name="iComOTProRate"></param>
		/// <param name="iCliOTProRate"></param>
		/// <param name="sDescription"></param>
		/// <param name="guidNewID">id of the new entry</param>
		/// <param name="bCTC"></param>
		/// <returns>Empty string on time overlap</returns>
		public static string GetSQLForTempTransInsert(Guid guidSheetID , int iProjectID, 
			int iTaskID, int iEmployeeID, DateTime dDate, DateTime dStart, DateTime dStop, 
			int iComOTProRate, int iCliOTProRate, string sDescription, Guid guidNewID, bool bCTC)
		{
			//
			// Timeoverlap Check
			//
			if(!Trans.IsTimeSlotFree(iEmployeeID.ToString(),dDate.ToString("yyyyMMdd"),dStart.ToString("HHmm"),dStop.ToString("HHmm"), null))
			{
				// With a null id, every entry of the day counts. "" signals an overlap to the
				// callers.
				return ""; //Return indicating a time overlap
			}
			
			//
			// Build SQL statement
			//
			string strSQL;
			// The IF guard inserts only when the project, task and employee exist; otherwise the
			// batch runs without error and inserts nothing.
			strSQL = "IF (SELECT COUNT(ID) FROM PROJECT WHERE ID=" + iProjectID;
			strSQL+=") > 0 AND (SELECT COUNT(ID) FROM TASK WHERE ID=" + iTaskID;
			strSQL+=") > 0 AND (SELECT COUNT(ID) FROM EMPLOYEE WHERE ID=" + iEmployeeID;            
			strSQL+=") > 0 " + 
				"  BEGIN  ";
			 
			// VALUES is positional: id, sheet, project, task, employee, date, start, stop, total,
			// cost id, rate id, description. The cost id is 1 without bCTC, as in
			// GetSQLForTempTransUpdate.
			strSQL+="INSERT INTO TEMPTRANS VALUES ('" + guidNewID.ToString();
			strSQL+= "','" + guidSheetID.ToString()
					+"'," + iProjectID.ToString()
					+"," + iTaskID.ToString()
					+"," + iEmployeeID.ToString();
			strSQL+=",'"+dDate.ToString("yyyyMMdd");		//date
			strSQL+="','" + dStart.ToString("HHmm");		//startTime
			strSQL+="','" + dStop.ToString("HHmm");		//stopTime

			TimeSpan ts = dStop - dStart;
			// Hours to two decimals: 0900 to 1045 is 105 minutes, written as 1.75.
			strSQL+="'," + (ts.TotalMinutes/60.0).ToString("F2", CultureInfo.InvariantCulture);	//dTotal,2 digit
			strSQL+="," + ((bCTC)?iCliOTProRate.ToString():"1");
			strSQL+="," + iComOTProRate.ToString();
		
			string desc = sDescription;
			//If description is empty put task description as default value
			if(desc.Trim() == "")
			{
				desc = Trans.GetDefaultTaskDescription(iTaskID);
			}
			desc = TWDatabase.FixDBString(desc);
			strSQL+=",'"+ desc;			
			strSQL+="')"
				+ "  END";

			return strSQL;
		}
		#endregion(SQL creator)

		#region CustomFields
		/// <summary>
		/// Stores custom fields for an entry in the temporary custom table.
		/// </summary>
		/// <param name="strID"></param>
		/// <param name="strType"></param>
		/// <param name="custom">Names and values separated by new lines</param>
		/// <returns>1 on success, -10000 on database error</returns>
		public static int AddCustomInBulk(string strID, string strType, string custom)
		{			
			//for every of the items insert building insert statement
			string strSQL ="";
			string strGUID=strID;//id
			string[] items;
			char[] delimiters = {'\n'};		//Create a character array of the separators
			// Lines alternate between name and value: "Color\nRed\nSize\nL" gives two pairs. An
			// odd last line is ignored, and Trim also strips a trailing \r.
			items = custom.Split(delimiters);	//Split the string taking in account the separators stored in the array			
			
			if(strID == "" || strID == null)
			{
				strGUID = System.Guid.Empty.ToString();
			}
			else
			{
				// Existing fields for this id are replaced, not merged; with an id and no pairs,
				// they are simply cleared.
				strSQL = " DELETE FROM TEMPCUSTOM WHERE ID='" + strGUID + "' ;";
			}
			
			//
			// Loop
			//
			for(int i=0;i<items.Length-1;i+=2)	//Go through all of the elements in the string array
											// 0 - name,1 - value
			{				
				strSQL += " INSERT INTO TEMPCUSTOM VALUES ( ";
				
				strSQL +=" '"+strGUID+"'  , '"+
					items[i].Replace("\n","").Trim().Replace("'", "''") +"' , '"+
					items[i+1].Replace("\n","").Trim().Replace("'", "''")+"'  ); "; 
			}
			
			//execute sql if not empty
			if(strSQL == "") return 1;
			
			SqlConnection conn = TWDatabase.OpenDatabase();
			conn.Open();
			// The delete and all inserts commit together or not at all.
			SqlTransaction tr = conn.BeginTransaction();
			SqlCommand cmd = new SqlCommand();
			cmd.Transaction = tr;
			cmd.Connection = conn;
			try
			{				
				cmd.CommandText = strSQL;
				cmd.ExecuteNonQuery();
				tr.Commit();
				
			}
			catch(Exception)
			{
				tr.Rollback();
				return CONSTANT.ERROR_GENERAL;
			}
			finally
			{
				conn.Close();
			}
			return 1;
		}
		#endregion(CustomFields)

		#region Destroyer
		/// <summary>
		/// Builds the SQL to delete a temporary entry, its custom fields and its sheet if unused.
		/// </summary>
		/// <param name="guidID"></param>
		/// <param name="guidSheetID"></param>
		/// <returns></returns>
		public static string GetSQLForTempTransDelete(Guid guidID, Guid guidSheetID)
		{
			string strID = guidID.ToString();
			string strSheetID = guidSheetID.ToString();
			
			string strSQL  = "DELETE FROM TEMPTRANS WHERE ID='" + strID ;
			strSQL +=  "';";

			strSQL += "DELETE FROM TEMPCUSTOM WHERE ID='" + strID ;
			strSQL +=  "';";

			// Runs after the entry's delete in the same batch, so the count sees only the
			// remaining entries. The sheet is deleted only when no entry refers to it.
			strSQL += "DELETE FROM SHEET WHERE ID='"
				+ strSheetID
				+"' AND (SELECT COUNT(PROJECT) FROM TEMPTRANS WHERE SHEET='" +
				strSheetID + "')=0;" ;
			return strSQL;
		}
		#endregion(Destroyer)
 
	}
}
