/*
 * Moves an employee's pending time rows (TEMPTRANS) and expense rows (TEMPACTEXP) either onto a
 * new SHEET under review or straight into the final TRANS and ACTEXP tables, and works out accrued
 * time balances. SubmitTimeToWorkflow and SubmitExpenseToWorkflow count the pending rows in a date
 * range, find the employee's workflow and its first manager, and then either insert the sheet or,
 * when there is no manager, call SubmitApprovedTime or SubmitApprovedExpense at once. Those two
 * build one SQL script from the GetSQLFor*Insert strings, CUSTOM copies and delete statements, and
 * run it in a single transaction. GetWorkflowIDFromEmployeeID and GetGroupWageChargeFromEmployee
 * close the connection passed in, so callers reopen it before their next command.
 * CalculateAccrualTime, fed by GetAccrualAmounts and CalculateDifferenceInMonths, serves
 * GetAccrualList and CheckAccrue.
 */
namespace Privotia.TrackIT.TrackITComponent
{
	using System.ComponentModel;
	using System.Data.SqlClient;
	using System;
	using System.Globalization;

/// <summary>
///Class methods are used to control the submission of time and expenses to workflow.  
///This includes insert statements forboth waiting sheets and final submissions.
/// </summary>
	public class Submit : System.ComponentModel.Component
	{
		/// <summary>
		/// Dates are written as text in this eight-digit year-month-day pattern in every DATE
		/// comparison and insert below, so string order matches date order.
		/// </summary>
		public const string m_SQLDateFormat = "yyyyMMdd";
		/// <summary>
		/// SHEET value that the submit queries accept as a pending row alongside rows on sheets not
		/// under review, and that the sheet cleanup delete never removes.
		/// </summary>
		public const string m_sNoSheet = "{00000000-0000-0000-0000-000000000000}";
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Adding to the container first lets the container dispose this component along with its
		/// other members.
		/// </summary>
		public Submit(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}

		public Submit()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Chooses which EMPLOYEE workflow column is read in GetWorkflowIDFromEmployeeID, and maps
		/// to a one-letter code in TranslateWorkflowType.
		/// </summary>
		public enum WorkflowType
		{
			Timesheet = 1,
			Expense = 2
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. it's
		/// becomes it''s. A null comes back as null, and concatenating it adds nothing between the
		/// quotes.
		/// </summary>
		private static string EscapeSql(string sValue)
		{
			return (sValue == null ? null : sValue.Replace("'", "''"));
		}

		/// <summary>
		/// Returns 0 when no EMPLOYEE row matches, because ExecuteScalar then yields null. The
		/// connection is opened if needed and always closed before returning, even when the caller
		/// had it open.
		/// </summary>
		public int GetWorkflowIDFromEmployeeID(int iEmployeeID, WorkflowType wfType, SqlConnection conPro)
		{
			// Timesheet reads TRAWORKFLOW, and any other value reads EXPWORKFLOW.
			string strSQL = (wfType == WorkflowType.Timesheet ? "SELECT TRAWORKFLOW " : "SELECT EXPWORKFLOW ");
			strSQL += "FROM EMPLOYEE WHERE ID=" + iEmployeeID.ToString();
			using (SqlCommand cmd = new SqlCommand(strSQL, conPro))
			{
				if (conPro.State == System.Data.ConnectionState.Closed) conPro.Open();

				object objWorkflowID = cmd.ExecuteScalar();
				int iWorkflowID = (objWorkflowID == null ? 0 : (int)objWorkflowID);
				conPro.Close();
				return iWorkflowID;
			}
		}

		/// <summary>
		/// Stored in SHEET.STATUS as the single letter produced by TranslateSheetStatusType.
		/// </summary>
		public enum SheetStatus
		{
			NotSubmitted = 1,
			UnderReview = 2,
			Rejected = 3
		}

		/// <summary>
		/// Creates a fresh Guid, hands it back through the ref parameter and returns an INSERT
		/// ending in a semicolon, so callers can append further statements and run them as one
		/// batch. The values are positional, so they must follow the SHEET column order: ID,
		/// employee, manager, status letter, title, description.
		/// </summary>
		public string GetSQLForSheetInsert(int iEmployeeID, int iApprovingManagerID, SheetStatus ssStatus, string sTitle, string sDescription, ref Guid guidNewSheetID)
		{
			string sScript;

			guidNewSheetID = Guid.NewGuid();
			string strGUID = guidNewSheetID.ToString();
			sScript = "INSERT INTO SHEET VALUES ('" + strGUID + "'," + iEmployeeID.ToString();
			sScript += "," + iApprovingManagerID.ToString();
			sScript += ",'" + TranslateSheetStatusType(ssStatus);
			sScript += "','" + EscapeSql(sTitle) + "','" + EscapeSql(sDescription) + "');";
			return sScript;
		}

		/// <summary>
		/// Timesheet gives T and Expense gives E; a value outside the enum gives an empty string.
		/// </summary>
		public string TranslateWorkflowType(WorkflowType wtType)
		{
			switch(wtType)
			{
				case WorkflowType.Timesheet:
					return "T";
				case WorkflowType.Expense:
					return "E";
				default:
					return "";
			}
		}

		/// <summary>
		/// NotSubmitted gives N, UnderReview gives U and Rejected gives R; any other value gives an
		/// empty string.
		/// </summary>
		public string TranslateSheetStatusType(SheetStatus ssType)
		{
			switch(ssType)
			{
				case SheetStatus.NotSubmitted:
					return "N";
				case SheetStatus.UnderReview:
					return "U";
				case SheetStatus.Rejected:
					return "R";
				default:
					return "";
			}
		}

		/// <summary>
		/// Fills the ref parameters from the employee's row joined twice to RATE, once through WAGE
		/// for cost and once through CHARGE for rate. If no row matches, the parameters keep the
		/// values the caller passed in. If several match, the last one read wins. A NULL column
		/// becomes 0. The connection is closed at the end.
		/// </summary>
		public void GetGroupWageChargeFromEmployee(int iEmployeeID, ref int iGroupID, ref int iCostID, ref double dCost, ref int iRateID, ref double dRate, SqlConnection conPro)
		{
			SqlCommand cmd;
			SqlDataReader dtaRead;
			string strSQL =  "SELECT [GROUP],EMPLOYEE.WAGE,EMPLOYEE.CHARGE,WAGE.AMOUNT AS EMPCOST,CHARGE.AMOUNT AS EMPRATE ";
			strSQL +=        "FROM EMPLOYEE, RATE AS WAGE, RATE AS CHARGE ";
			strSQL +=        "WHERE EMPLOYEE.WAGE=WAGE.ID AND EMPLOYEE.CHARGE=CHARGE.ID AND EMPLOYEE.ID=" + iEmployeeID.ToString();
			cmd = new SqlCommand(strSQL, conPro);
			if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();

			dtaRead = cmd.ExecuteReader();
			 while(dtaRead.Read())
			{
					iGroupID = (dtaRead["GROUP"] == System.DBNull.Value ? 0 : (int)dtaRead["GROUP"]);
					iCostID = (dtaRead["WAGE"] == System.DBNull.Value ? 0 : (int)dtaRead["WAGE"]);
					dCost = (dtaRead["EMPCOST"] == System.DBNull.Value ? 0.0 : (double)dtaRead["EMPCOST"]);
					iRateID = (dtaRead["CHARGE"] == System.DBNull.Value ? 0 : (int)dtaRead["CHARGE"]);
					dRate = (dtaRead["EMPRATE"] == System.DBNull.Value ? 0.0 : (double)dtaRead["EMPRATE"]);
			}
			dtaRead.Close();
			conPro.Close();
		}

		/// <summary>
		/// Reserves a TRANS ID through TWDatabase.GetNextID, returns it in iNewID and returns a
		/// positional INSERT ending in a semicolon. Numbers use the invariant culture so 7.5 is
		/// written as 7.5 and not 7,5 under a comma-decimal culture. Booleans become 'T' or 'F'.
		/// The literal 'T' after the description is written for every row.
		/// </summary>
		public static string GetSQLForTransInsert(int iProjectID, int iTaskID, int iEmployeeID, int iGroupID, 
													DateTime dDate, string strStart, string strStop, double dTotal, 
													string strDesc, bool bBilled, bool bApproved, double dEmpRate, 
													double dEmpCost, double dProRate, double dOTCost, double dOTRate, 
													int iRateID, int iCostID, int iOTCostID, int iOTRateID, 
													bool bError, bool bWasLinked, string strOutside, ref int iNewID)
		{
			iNewID = TWDatabase.GetNextID("TRANS");
			TWDatabase.OpenDatabase();
			string strSQL;
			strSQL = "INSERT INTO TRANS VALUES (" + iNewID.ToString() + " , " + iProjectID.ToString()
						+ " , " + iTaskID.ToString() + " , " + iEmployeeID.ToString()
						+ " , " + iGroupID.ToString() + " ,'" + dDate.ToString(m_SQLDateFormat) + "' , '" + EscapeSql(strStart) + "' , '" + EscapeSql(strStop) + "' , "
						+ dTotal.ToString(CultureInfo.InvariantCulture) + " , '" + EscapeSql(strDesc) + "' , 'T' , "
						+ (bBilled ? "'T','" : "'F','") + (bApproved ? "T'," : "F',")
						+ dEmpRate.ToString(CultureInfo.InvariantCulture) + " , " + dEmpCost.ToString(CultureInfo.InvariantCulture) + " , " + dProRate.ToString(CultureInfo.InvariantCulture) + " , "	
						+ dOTCost.ToString(CultureInfo.InvariantCulture) + " , " + dOTRate.ToString(CultureInfo.InvariantCulture) + " , " + iRateID.ToString() + " , "  
						+ iCostID.ToString() + " , " + iOTCostID.ToString() + " , " + iOTRateID.ToString()
						+ (bError ? ",'T','" : ",'F','") + (bWasLinked ? "T','" : "F','") + EscapeSql(strOutside) + "');";

			return strSQL;
		}


		/// <summary>
		/// Looks up per-assignment overrides in ASSIGN for the project, employee and task, on its
		/// own connection rather than conPro. When a row exists, all three values are replaced from
		/// it. When none exists, only dProRate is set, from TASK (or 0 if the task is missing), and
		/// dEmpRate and dEmpCost keep what the caller passed in.
		/// </summary>
		public void GetUserOverridesForEstimate(int iProjectID, int iEmployeeID, int iTaskID, ref double dProRate, ref double dEmpRate, ref double dEmpCost, SqlConnection conPro)
		{
			string strSQL = "SELECT PRORATE,EMPRATE,EMPCOST FROM ASSIGN WHERE PROJECT=" + iProjectID.ToString();
			strSQL += " AND EMPLOYEE=" + iEmployeeID.ToString();
			strSQL += " AND TASK=" + iTaskID.ToString();
			SqlCommand cmd;
			SqlDataReader dtaRead;

            SqlConnection conPro1 = TWDatabase.OpenDatabase();
            conPro1.Open();
            cmd = new SqlCommand(strSQL, conPro1);
			dtaRead = cmd.ExecuteReader();
			if(dtaRead.Read())
			{
				dProRate = (double)dtaRead["PRORATE"];
				dEmpRate = (double)dtaRead["EMPRATE"];
				dEmpCost = (double)dtaRead["EMPCOST"];
			}
			else
			{
				dtaRead.Close();	// the connection takes one command at a time
				cmd.CommandText = "SELECT PRORATE FROM TASK WHERE ID=" + iTaskID.ToString();
				object objProRate = cmd.ExecuteScalar();
				dProRate = (objProRate == null ? 0.0 : (double)objProRate);
			}
			dtaRead.Close();
            conPro1.Close();
		}

		/// <summary>
		/// Returns the PRORATE of one OVERTIME row, or 0.0 when the ID matches no row.
		/// </summary>
		private double GetOvertimeProratingFromID(int iOvertimeID)
		{
			SqlConnection conPro = TWDatabase.OpenDatabase();
			SqlCommand cmd = new SqlCommand("SELECT PRORATE FROM OVERTIME WHERE ID=" + iOvertimeID.ToString(), conPro);
			if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();
			object objRate = cmd.ExecuteScalar();
            double dProRate = (objRate == null ? 0.0 : (double)objRate);
            conPro.Close();
            return dProRate;
        }

		/// <summary>
		/// Throws if no pending row is in range. Otherwise, when the workflow has no manager,
		/// approves the rows at once and leaves guidNewSheetID unchanged. When it has one, it
		/// inserts a sheet under review, assigned to the first manager, and moves the rows onto it.
		/// </summary>
		public void SubmitTimeToWorkflow(int iEmployeeID, DateTime dStart, DateTime dStop, string sTitle, ref Guid guidNewSheetID)
		{
			SqlConnection conPro;
			SqlCommand cmd;
			string strEmployeeID = iEmployeeID.ToString();
			string strStart = dStart.ToString(m_SQLDateFormat);
			string strStop = dStop.ToString(m_SQLDateFormat);
			// Counts rows in the range that are either on one of the employee's sheets not under
			// review (so rejected or not-submitted sheets can be resent) or marked with the
			// no-sheet value; rows already under review are left out.
			string sSQL = "SELECT COUNT(EMPLOYEE) AS THECOUNT FROM TEMPTRANS WHERE DATE>='" + strStart;
			sSQL += "' AND DATE<='" + strStop;
			sSQL += "' AND EMPLOYEE=" + strEmployeeID;
			sSQL += " AND (SHEET IN (SELECT ID FROM SHEET WHERE EMPLOYEE=" + strEmployeeID;
			sSQL += " AND STATUS<>'" + TranslateSheetStatusType(SheetStatus.UnderReview);
			sSQL += "') OR SHEET='{00000000-0000-0000-0000-000000000000}')";
			conPro = TWDatabase.OpenDatabase();
			cmd = new SqlCommand(sSQL, conPro);
			if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();
			object objCount = cmd.ExecuteScalar();
			int iCount = (objCount == null ? 0 : (int)objCount);
			if (iCount == 0)
			{
				conPro.Close();
				throw new Exception("There are no time entries to submit in this given date range.");
			}

			// This call closes conPro, which is why the state is checked and the connection
			// reopened before the next query.
			int iWorkflowID = GetWorkflowIDFromEmployeeID(iEmployeeID, WorkflowType.Timesheet, conPro);
			//query manager for order of lowest #
			sSQL = "SELECT EMPLOYEE FROM WORKFLOWMANAGER WHERE WORKFLOW=" + iWorkflowID.ToString();
			sSQL += " ORDER BY [ORDER]";
			cmd.CommandText = sSQL;
			if(cmd.Connection.State == System.Data.ConnectionState.Closed) cmd.Connection.Open();
			object objManager = cmd.ExecuteScalar();
			int iManager = (objManager == null ? 0 : (int)objManager); 
			// A workflow with no manager rows, or with no workflow at all, skips review. The empty
			// Guid is passed as the sheet, so SubmitApprovedTime deletes no SHEET row. It uses its
			// own connection.
			if (iManager == 0)
			{
				Guid guidNoSheet = Guid.Empty;
				SubmitApprovedTime(iEmployeeID, guidNoSheet, dStart, dStop);
				conPro.Close();
				return;
			}


			string strSQL= GetSQLForSheetInsert(iEmployeeID,iManager, SheetStatus.UnderReview, sTitle, "", ref guidNewSheetID);
		    string strGUID = guidNewSheetID.ToString();
			// The UPDATE uses the same filter as the count query, so exactly the counted rows are
			// moved onto the new sheet.
			strSQL += "UPDATE TEMPTRANS SET SHEET='" + strGUID;
			strSQL += "' WHERE DATE>='" + strStart;
			strSQL += "' AND DATE<='" + strStop;
			strSQL += "' AND EMPLOYEE=" + strEmployeeID;
			strSQL += " AND (SHEET IN (SELECT ID FROM SHEET WHERE EMPLOYEE=" + strEmployeeID;
			strSQL += " AND STATUS<>'" + TranslateSheetStatusType(SheetStatus.UnderReview) + "') OR SHEET='{00000000-0000-0000-0000-000000000000}')";
			// After the rows have moved, any sheet no longer referenced by TEMPTRANS or TEMPACTEXP
			// is removed, for example a rejected sheet whose rows were all resubmitted, but never
			// the no-sheet entry.
			strSQL += ";  DELETE FROM SHEET WHERE (ID NOT IN (SELECT SHEET FROM TEMPTRANS) AND ID NOT IN (SELECT SHEET FROM TEMPACTEXP)) AND ID<>'";
			strSQL += m_sNoSheet;
			strSQL += "'";
			try
			{
				cmd.CommandText = strSQL;
				// The sheet insert, the row update and the cleanup run as one batch in one
				// transaction, so a failure leaves no half-created sheet.
				cmd.Transaction = conPro.BeginTransaction();
				cmd.ExecuteNonQuery();
				cmd.Transaction.Commit();
			}
			catch(Exception)
			{
				cmd.Transaction.Rollback();
				throw;
			}
			finally
			{
				conPro.Close();
			}
		}

		/// <summary>
		/// Copies each pending TEMPTRANS row for the sheet and range into TRANS as billed and
		/// approved, copies its TEMPCUSTOM values into CUSTOM, deletes the pending rows and, unless
		/// guidSheetID is the empty Guid, deletes the sheet. All of this runs in one transaction.
		/// </summary>
		public void SubmitApprovedTime(int iEmployeeID, Guid guidSheetID, DateTime dStart, DateTime dStop)
		{
			string strSheetID;
			string strStart, strStop;
			string strSQL = "";
			string sScript = "";
			int iGroupID = 0,iCostID = 0,iRateID = 0;
			double dGroupCost = 0, dGroupRate = 0, dEmpRate = 0, dEmpCost = 0, dProRate = 0;
			double dOTCost = 0.0, dOTRate = 0.0;
			int iNewID = 0;
		
			strSheetID = guidSheetID.ToString();
			strStart = dStart.ToString(m_SQLDateFormat);
			strStop = dStop.ToString(m_SQLDateFormat);
            SqlConnection conPro = TWDatabase.OpenDatabase();

			if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();

			// Supplies the group, the wage and charge IDs and their amounts as the defaults for
			// every row. It closes conPro, so the connection is reopened before the SELECT.
			GetGroupWageChargeFromEmployee(iEmployeeID, ref iGroupID, ref iCostID, ref dGroupCost, ref iRateID, ref dGroupRate, conPro);
            
				strSQL = "SELECT * FROM TEMPTRANS WHERE EMPLOYEE=" + iEmployeeID.ToString();

				strSQL += " AND SHEET='" + strSheetID + "' AND DATE>='" + strStart + "' AND DATE<='" + strStop + "'";
				SqlCommand cmd = new SqlCommand(strSQL, conPro);

				if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();

				SqlDataReader dtaRead = cmd.ExecuteReader();
				while(dtaRead.Read())
				{
					// Reset to the group values on each row so that an ASSIGN override found for
					// one row does not carry into the next row that has none.
					dEmpRate = dGroupRate;
					dEmpCost = dGroupCost;
					GetUserOverridesForEstimate((int)dtaRead["PROJECT"],(int)dtaRead["EMPLOYEE"],(int)dtaRead["TASK"],
						ref dProRate,	ref dEmpRate,	ref dEmpCost, conPro);

					// The overtime IDs are written to TRANS as they are, while their OVERTIME
					// prorate values become the OT cost and OT rate.
					int iOTCostID = (int)dtaRead["OTCOSTID"];
					int iOTRateID = (int)dtaRead["OTRATEID"];
					dOTCost = GetOvertimeProratingFromID(iOTCostID);
					dOTRate = GetOvertimeProratingFromID(iOTRateID);
					// Each call reserves a new TRANS ID in iNewID, and the CUSTOM inserts below
					// use it to link to this row. Statements are only collected here and run after
					// the reader closes.
					sScript += GetSQLForTransInsert((int)dtaRead["PROJECT"], (int)dtaRead["TASK"], iEmployeeID , iGroupID,
						(DateTime)dtaRead["DATE"], (string)dtaRead["START"], (string)dtaRead["STOP"], (double)dtaRead["TOTAL"],
						(string)dtaRead["DESC"], true, true, dEmpRate, dEmpCost, dProRate, dOTCost,
						dOTRate, iRateID, iCostID, (int)dtaRead["OTCOSTID"], (int)dtaRead["OTRATEID"], false, false, "", ref iNewID);

					SqlCommand cmdTemp = new SqlCommand();
					// A second connection is used because dtaRead still holds conPro.
					cmdTemp.CommandText = "SELECT NAME,VALUE FROM TEMPCUSTOM WHERE ID='" + dtaRead["ID"] + "'";
					SqlConnection conTemp = TWDatabase.OpenDatabase();
					cmdTemp.Connection = conTemp;
					conTemp.Open();
					SqlDataReader dtaTempRead = cmdTemp.ExecuteReader();
					while(dtaTempRead.Read())
						{
							int iCusID = TWDatabase.GetNextID("CUSTOM");
							strSQL = "INSERT INTO CUSTOM VALUES (" + iCusID.ToString();
							strSQL += "," + iNewID.ToString();
							// M is the type letter written with the custom values of time rows;
							// expense rows use X.
							strSQL += ",'M','" + EscapeSql((string)dtaTempRead["NAME"]);
							strSQL += "','" + EscapeSql((string)dtaTempRead["VALUE"]);
							strSQL += "');";
							sScript += strSQL;
						}
						dtaTempRead.Close();conTemp.Close();
				}		
			dtaRead.Close();

			// The delete repeats the SELECT's filter, so only the rows that were copied are
			// removed in the same transaction.
			strSQL = "DELETE FROM TEMPTRANS WHERE SHEET='" + strSheetID;
			strSQL += "' AND EMPLOYEE=" + iEmployeeID.ToString();
			strSQL += " AND DATE>='" + strStart + "' AND DATE<='" + strStop + "';";
			sScript += strSQL;

			Guid guidNoSheet = Guid.Empty;
			if (guidSheetID != guidNoSheet) 
			{
				sScript = sScript + "DELETE FROM SHEET WHERE ID='" + strSheetID + "';";
			}

			// The reader is closed, so the same command and connection can now run the whole
			// script.
			cmd.Connection = conPro;
			cmd.CommandText = sScript;

            try
			{
				cmd.Transaction = conPro.BeginTransaction();
				cmd.ExecuteNonQuery();
				cmd.Transaction.Commit();
			}
			catch(Exception)
			{
				cmd.Transaction.Rollback();
				throw;
			}
			finally
			{
				conPro.Close();
			}
		}
		
		/// <summary>
		/// Works like SubmitTimeToWorkflow on TEMPACTEXP with the expense workflow, except that the
		/// batch only inserts the sheet and reassigns the rows; it does not remove sheets left
		/// unreferenced.
		/// </summary>
		public void SubmitExpenseToWorkflow(int iEmployeeID, DateTime dStart, DateTime dStop, string sTitle, ref Guid guidNewSheetID)
		{
			SqlConnection conPro;
			SqlCommand cmd;
			string strEmployeeID = iEmployeeID.ToString();
			string strStart = dStart.ToString(m_SQLDateFormat);
			string strStop = dStop.ToString(m_SQLDateFormat);
			string sSQL = "SELECT COUNT(EMPLOYEE) AS THECOUNT FROM TEMPACTEXP " +
				" WHERE DATE>='" + strStart;
			sSQL += "' AND DATE<='" + strStop;
			sSQL += "' AND EMPLOYEE=" + strEmployeeID;
			sSQL += " AND (SHEET IN (SELECT ID FROM SHEET WHERE EMPLOYEE=" + strEmployeeID;
			sSQL += " AND STATUS<>'" + TranslateSheetStatusType(SheetStatus.UnderReview);
			sSQL += "') OR SHEET='{00000000-0000-0000-0000-000000000000}')";
			conPro = TWDatabase.OpenDatabase();
			cmd = new SqlCommand(sSQL, conPro);
			if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();
			object objCount = cmd.ExecuteScalar();
			int iCount = (objCount == null ? 0 : (int)objCount);
			if (iCount == 0)
			{
				conPro.Close();
				throw new Exception("There are no expenses to submit in this given date range.");
			}

			int iWorkflowID = GetWorkflowIDFromEmployeeID(iEmployeeID, WorkflowType.Expense, conPro);
			//query manager for order of lowest #
			sSQL = "SELECT EMPLOYEE FROM WORKFLOWMANAGER WHERE WORKFLOW=" + iWorkflowID.ToString();
			sSQL += " ORDER BY [ORDER]";
			cmd.CommandText = sSQL;
			if(cmd.Connection.State == System.Data.ConnectionState.Closed) cmd.Connection.Open();
			object objManager = cmd.ExecuteScalar();
			int iManager = (objManager == null ? 0 : (int)objManager); 
			if (iManager == 0)
			{
				Guid guidNoSheet = Guid.Empty;
				SubmitApprovedExpense(iEmployeeID, guidNoSheet, dStart, dStop);
				conPro.Close();
				return;
			}

			string strSQL = GetSQLForSheetInsert(iEmployeeID,iManager,SheetStatus.UnderReview, sTitle, "", ref guidNewSheetID);
			string strGUID = guidNewSheetID.ToString();
			strSQL += "UPDATE TEMPACTEXP SET SHEET='" + strGUID;
			strSQL += "' WHERE DATE>='" + strStart;
			strSQL += "' AND DATE<='" + strStop;
			strSQL += "' AND EMPLOYEE=" + strEmployeeID;
			strSQL += " AND (SHEET IN (SELECT ID FROM SHEET WHERE EMPLOYEE=" + strEmployeeID;
			strSQL += " AND STATUS<>'" + TranslateSheetStatusType(SheetStatus.UnderReview) + "') OR SHEET='{00000000-0000-0000-0000-000000000000}')";
			cmd.CommandText = strSQL;

			cmd.Transaction = conPro.BeginTransaction();
			try
			{
				cmd.ExecuteNonQuery();
				cmd.Transaction.Commit();
			}
			catch(Exception)
			{
				cmd.Transaction.Rollback();
				throw;
			}
			finally
			{
				conPro.Close();
			}
		}

		/// <summary>
		/// Copies each pending TEMPACTEXP row for the sheet and range into ACTEXP, with billed
		/// false, approved true and archive false, adds its CUSTOM rows, deletes the pending rows
		/// and, unless the sheet is the empty Guid, deletes the sheet, all in one transaction.
		/// </summary>
		public void SubmitApprovedExpense(int iEmployeeID, Guid guidSheetID, DateTime dStart, DateTime dStop)
		{
			string strSheetID;
			string strStart, strStop;
			string strSQL = "";
			string sScript = "";
			int iGroupID = 0,iCostID = 0,iRateID = 0;
			double dGroupCost = 0, dEmpRate = 0;
		
			strSheetID = guidSheetID.ToString();
			strStart = dStart.ToString(m_SQLDateFormat);
			strStop = dStop.ToString(m_SQLDateFormat);
			SqlConnection conPro = TWDatabase.OpenDatabase();

			// Only the connection closing matters for the inserts below: the group ID written
			// comes from each pending row's GROUP column, not from this lookup. conPro is reopened
			// before the reader.
			GetGroupWageChargeFromEmployee(iEmployeeID, ref iGroupID, ref iCostID, ref dGroupCost, ref iRateID, ref dEmpRate, conPro);
            
			strSQL = "SELECT * FROM TEMPACTEXP  WHERE EMPLOYEE=" + iEmployeeID.ToString();

			strSQL += " AND SHEET='" + strSheetID + "' AND DATE>='" + strStart + "' AND DATE<='" + strStop + "'";
			SqlCommand cmd = new SqlCommand(strSQL, conPro);

			if(conPro.State == System.Data.ConnectionState.Closed) conPro.Open();

			SqlDataReader dtaRead = cmd.ExecuteReader();
			while(dtaRead.Read())
			{
            	// Set per row by GetSQLForExpenseInsert and then used as the parent ID of that
            	// row's CUSTOM inserts.
            	int iNewID = 0;

				sScript += GetSQLForExpenseInsert((int)dtaRead["PROJECT"], iEmployeeID , (int)dtaRead["GROUP"], 
					(DateTime)dtaRead["DATE"], (string)dtaRead["PURORD"], (string)dtaRead["INVNUM"], 
					(double)dtaRead["AMOUNT"], (double)dtaRead["MARKUP"], (double)dtaRead["FIXED"],
					(double)dtaRead["TAX1"], (double)dtaRead["TAX2"], (string)dtaRead["DESC"], 
					(string)dtaRead["REQREI"], (string)dtaRead["BILLABLE"], false, true, false, "", ref iNewID);

				SqlCommand cmdTemp = new SqlCommand();
				cmdTemp.CommandText = "SELECT NAME,VALUE FROM TEMPCUSTOM WHERE ID='" + dtaRead["ID"] + "'";
				SqlConnection conTemp = TWDatabase.OpenDatabase();
				cmdTemp.Connection = conTemp;
				conTemp.Open();
				SqlDataReader dtaTempRead = cmdTemp.ExecuteReader();
				while(dtaTempRead.Read())
				{
					int iCusID = TWDatabase.GetNextID("CUSTOM");
					strSQL = "INSERT INTO CUSTOM VALUES (" + iCusID.ToString();
					strSQL += "," + iNewID.ToString();
					strSQL += ",'X','" + EscapeSql((string)dtaTempRead["NAME"]);	//char 1 for expense type
					strSQL += "','" + EscapeSql((string)dtaTempRead["VALUE"]);
					strSQL += "');";
					sScript += strSQL;
				}
				dtaTempRead.Close();
				conTemp.Close();
			}
			dtaRead.Close();

			strSQL = "DELETE FROM TEMPACTEXP WHERE SHEET='" + strSheetID;
			strSQL += "' AND EMPLOYEE=" + iEmployeeID.ToString();
			strSQL += " AND DATE>='" + strStart + "' AND DATE<='" + strStop + "';";
			sScript += strSQL;

			Guid guidNoSheet = Guid.Empty;
			if (guidSheetID != guidNoSheet) 
			{
				sScript = sScript + "DELETE FROM SHEET WHERE ID='" + strSheetID + "';";
			}

			cmd.Connection = conPro;
			cmd.CommandText = sScript;

			try
			{
				cmd.Transaction = conPro.BeginTransaction();
				cmd.ExecuteNonQuery();
				cmd.Transaction.Commit();
			}
			catch(Exception)
			{
				cmd.Transaction.Rollback();
				throw;
			}
			finally
			{
				conPro.Close();
			}
		}

		/// <summary>
		/// Reserves an ACTEXP ID into iNewID and returns a positional INSERT ending in a semicolon.
		/// It uses the same invariant-culture numbers, quote escaping and T/F flags as the TRANS
		/// insert.
		/// </summary>
		public static string GetSQLForExpenseInsert(int iProjectID, int iEmployeeID, int iGroupID, DateTime dDate, 
			string strPurOrd, string strInvNum, double dAmount, double dMarkup, double dFixed, double dTax1, double dTax2, 
			string strDesc, string strReqRei, string strBillable, bool bBilled, bool bApproved, bool bArchive, 
			string strOutside, ref int iNewID)
		{
			iNewID = TWDatabase.GetNextID("ACTEXP");
			TWDatabase.OpenDatabase();
			string strSQL;
			strSQL = "INSERT INTO ACTEXP VALUES (" + iNewID.ToString() + " , " + iProjectID.ToString() 
				+ " , " + iEmployeeID.ToString() + " , " + iGroupID.ToString() + " ,'" + dDate.ToString(m_SQLDateFormat) + "' , '" + EscapeSql(strPurOrd) 
				+ "' , '" + EscapeSql(strInvNum) + "' , " + dAmount.ToString(CultureInfo.InvariantCulture) + " , " + dMarkup.ToString(CultureInfo.InvariantCulture) + " , "
				+ dFixed.ToString(CultureInfo.InvariantCulture) + " , " + dTax1.ToString(CultureInfo.InvariantCulture) + " , " + dTax2.ToString(CultureInfo.InvariantCulture) + " ,'" + EscapeSql(strDesc)
				+ "' , '" + EscapeSql(strReqRei) + "' , '" + EscapeSql(strBillable)
				+ "' , " + (bBilled ? "'T','" : "'F','")  
				+ (bApproved ? "T'," : "F',")
				+ (bArchive ? "'T','" : "'F','") + EscapeSql(strOutside) + "');";

			return strSQL;
		}

		/// <summary>
		/// Returns the hours still available on an accrual task: hours earned under the rule minus
		/// hours already used, plus the stored adjustment. Returns 0 when the employee has no
		/// EMPLOYEETIMATTACC row for the task. dFrom and dTo are OLE Automation dates and bound
		/// only the TEMPTRANS part of the earned total.
		/// </summary>
		public static double CalculateAccrualTime(int iEmployeeID, int iTaskID, int iTARuleID, bool bIncludeTempTrans, double dFrom, double dTo, ref bool pbMaxExceeded, SqlConnection Conn)
		{
			string strSQL = "";
			string strWorkUnit = "", strAccType = "", strOTWhere = "";
			DateTime dtStart = DateTime.Now;
			DateTime dtFrom = DateTime.FromOADate(dFrom);
			DateTime dtTo = DateTime.FromOADate(dTo);
			double dAccruedTime = 0;
			double dAdjusted = 0;

			pbMaxExceeded = false;

			strSQL = "SELECT START,ADJUSTMENT FROM EMPLOYEETIMATTACC WHERE EMPLOYEE=" + iEmployeeID.ToString();
			strSQL += " AND TASK=" + iTaskID.ToString();
			SqlDataReader dtaRead = TWDatabase.ReadDataToReader(strSQL);
			bool bNone = true;
			// If several rows match, the last START and ADJUSTMENT read win.
			while (dtaRead.Read())
			{
				bNone = false;
				dtStart = (DateTime)dtaRead["START"];
				dAdjusted = (double)dtaRead["ADJUSTMENT"];
			}
			dtaRead.Close();
			if (bNone) return 0;
			double dAmount = 0, dMaxAmount = 0, dWorkAmount = 0;
            
			GetAccrualAmounts(iTARuleID, iTaskID, iEmployeeID, ref dtStart, ref dAmount, ref dMaxAmount, ref dWorkAmount, ref strWorkUnit, ref strAccType, Conn);

			// Hour- and day-based rules earn per whole block of work, e.g. work amount 40, amount
			// 4 and 130 hours worked give FLOOR(3.25)*4 = 12. Project 99 rows are left out because
			// they are the hours taken against the accrual.
			if (strWorkUnit == "H" || strWorkUnit == "D")
			{
				strSQL = "SELECT TOP 1 (SELECT FLOOR(ISNULL(SUM(TOTAL),0)/" + dWorkAmount.ToString(CultureInfo.InvariantCulture);
				strSQL += ")*" + dAmount.ToString(CultureInfo.InvariantCulture);
				strSQL += " FROM TRANS WHERE EMPLOYEE=" + iEmployeeID.ToString();
				strSQL += " AND PROJECT<>99";
				strSQL += " AND [DATE]>='" + dtStart.ToString(m_SQLDateFormat) + "'";

				// R counts only rows with neither overtime ID; O counts rows with an overtime ID
				// whose matching value is nonzero; B counts either; F counts rows with an OT cost
				// ID but zero OT cost; G counts F rows or rows with no overtime IDs. Any other
				// type adds no filter.
				if (strAccType == "R")
				{
					strOTWhere = " AND OTCOSTID=0 AND OTRATEID=0";
				}
				else if (strAccType == "O")
				{
					strOTWhere = " AND ((OTCOSTID<>0 AND OTCOST<>0) OR (OTRATEID<>0 AND OTRATE<>0))";
				}
				else if (strAccType == "B")
				{
					strOTWhere = " AND (((OTCOSTID<>0 AND OTCOST<>0) OR (OTRATEID<>0 AND OTRATE<>0)) OR (OTCOSTID=0 AND OTRATEID=0))";
				}
				else if (strAccType == "F")
				{
					strOTWhere = " AND OTCOST=0 AND OTCOSTID<>0";
				}
				else if (strAccType == "G")
				{
					strOTWhere = " AND ((OTCOST=0 AND OTCOSTID<>0) OR (OTCOSTID=0 AND OTRATEID=0))";
				}
				strSQL += strOTWhere;
				strSQL += ")";
				if (bIncludeTempTrans)
				{
					strSQL += " + (SELECT FLOOR(ISNULL(SUM(TOTAL),0)/" + dWorkAmount.ToString(CultureInfo.InvariantCulture);
					strSQL += ")*" + dAmount.ToString(CultureInfo.InvariantCulture);
					strSQL += " FROM TEMPTRANS WHERE EMPLOYEE=" + iEmployeeID.ToString();
					strSQL += " AND PROJECT<>99";
					strSQL += " AND [DATE]>='" + dtFrom.ToString(m_SQLDateFormat) + "'";
					strSQL += " AND [DATE]<='" + dtTo.ToString(m_SQLDateFormat) + "'";
					strSQL += strOTWhere;
					strSQL += ")";
				}

			}
			else
			{
				// Month- and year-based rules earn the amount once per elapsed period, e.g. 5
				// months at 8 hours give 40.
				strSQL = "SELECT " + (dWorkAmount * dAmount).ToString(CultureInfo.InvariantCulture);
			}
			// Subtracts the project 99 hours used on this task since START, e.g. 12 earned minus 5
			// used is 7. Adding an adjustment of 1 then gives 8.
			strSQL = strSQL + " - (SELECT ISNULL(SUM(TOTAL),0) FROM TRANS WHERE EMPLOYEE=" + iEmployeeID.ToString();
			strSQL += " AND TASK=" + iTaskID.ToString() + " AND PROJECT=99";
			strSQL += " AND DATE>='" + dtStart.ToString(m_SQLDateFormat) + "') ";
			if (bIncludeTempTrans) 
			{
				strSQL = strSQL + " - (SELECT ISNULL(SUM(TOTAL),0) FROM TEMPTRANS WHERE EMPLOYEE=" + iEmployeeID.ToString();
				strSQL += " AND TASK=" + iTaskID.ToString() + " AND PROJECT=99";
				strSQL += " AND DATE>='" + dtStart.ToString(m_SQLDateFormat) + "') ";
			}
			strSQL += " AS TOTAL FROM TRANS";
			dAccruedTime = (double)TWDatabase.ReadDataToObject(strSQL) + dAdjusted;
			// A maximum of 0 means no cap. Exceeding it always sets the flag, but only a
			// stored-data call (temp rows excluded) moves the excess into ADJUSTMENT: with 8
			// accrued and a maximum of 6, an adjustment of 1 becomes -1 and 6 is returned, so
			// later reads start from the capped value.
			if (dMaxAmount != 0 && dAccruedTime > dMaxAmount)
			{
				pbMaxExceeded = true;
				if (!bIncludeTempTrans)
				{
					dAdjusted = dAdjusted - (dAccruedTime - dMaxAmount);
					dAccruedTime = dMaxAmount;	//don't let accrued time exceed max amount
					 
					strSQL = "UPDATE EMPLOYEETIMATTACC SET ADJUSTMENT=" + dAdjusted.ToString(CultureInfo.InvariantCulture);
					strSQL += " WHERE TASK=" + iTaskID.ToString();
					strSQL += " AND EMPLOYEE=" + iEmployeeID.ToString();
					TWDatabase.ExecuteSQL(strSQL);
				}
			}
			return dAccruedTime;
		}
		/// <summary>
		/// Reads the rule row for the task, where the last match wins, and converts its amounts to
		/// hours. When all three units are H, it returns them unchanged without reading
		/// EMPLOYEE.HOURS. Otherwise D units are multiplied by the employee's hours per day, e.g. 5
		/// days at 8 hours is 40. It always returns true, and odtStart is read but not changed.
		/// </summary>
		private static bool GetAccrualAmounts(int iTARuleID, int iTaskID, int iEmployeeID, ref DateTime odtStart, ref double dAmount, 
			ref double dMaxAmount, ref double dWorkAmount, ref string sWorkAmountUnit, ref string sAccrualType, SqlConnection Conn)
		{
			double dMaxHours, dWorAmount, dHoursPerDay, dAccAmount;
            dMaxHours = dWorAmount = dHoursPerDay = dAccAmount = 0;
			string strSQL, strMAXUnit, strACCUnit;
			strSQL = ""; strMAXUnit = ""; strACCUnit = "";

			strSQL = "SELECT * FROM TIMATTACC WHERE TIMATT=" + iTARuleID.ToString();
			strSQL += " AND TASK=" + iTaskID.ToString();
			SqlDataReader dtaRead = TWDatabase.ReadDataToReader(strSQL);
			while (dtaRead.Read())
			{
				dAccAmount = (double)dtaRead["ACCAMOUNT"];
				strACCUnit = (string)dtaRead["ACCUNIT"];
				dMaxHours = (double)dtaRead["MAXAMOUNT"];
				strMAXUnit = (string)dtaRead["MAXUNIT"];
				dWorAmount = (double)dtaRead["WORAMOUNT"];
				sWorkAmountUnit = (string)dtaRead["WORUNIT"];
				sAccrualType = (string)dtaRead["TYPE"];
			}
			dtaRead.Close();
			if (strACCUnit == "H" && strMAXUnit == "H" && sWorkAmountUnit == "H")	//all key in hours
			{
				dAmount = dAccAmount;
				dMaxAmount = dMaxHours;
				dWorkAmount = dWorAmount;
				return true;
			}
			strSQL = "SELECT HOURS FROM EMPLOYEE WHERE ID=" + iEmployeeID.ToString();
			dHoursPerDay = (double)TWDatabase.ReadDataToObject(strSQL);
			dMaxAmount = (strMAXUnit == "D" ? (dMaxHours * dHoursPerDay) : dMaxHours);
			dAmount = (strACCUnit == "D" ? (dAccAmount * dHoursPerDay) : dAccAmount);

			// % turns the figure into a fraction, e.g. 10 becomes 0.1; any other accrual unit
			// keeps the unconverted amount.
			if (strACCUnit == "%")
			{
				dAmount = dAccAmount / 100.0;
			}
			else if (strACCUnit == "H")
			{
				dAmount = dAccAmount;
			}
			else if (strACCUnit == "D")
			{
				dAmount = dAccAmount * dHoursPerDay;
			}

			if (sWorkAmountUnit == "H")
			{
				dWorkAmount = dWorAmount;
			}
			else if (sWorkAmountUnit == "D")
			{
				dWorkAmount = dWorAmount * dHoursPerDay;
			}
			else if (sWorkAmountUnit == "M")
			{
				DateTime dtCheckTo = DateTime.Now;
				dWorkAmount = CalculateDifferenceInMonths(odtStart, dtCheckTo);
			}
			else if (sWorkAmountUnit == "Y")
			{
				DateTime dtCheckTo = DateTime.Now;
				// Both operands are int, so the division truncates, e.g. 23 months count as 1
				// year.
				dWorkAmount = CalculateDifferenceInMonths(odtStart, dtCheckTo) / 12;
			}
           
			return true;
		}

		/// <summary>
		/// Counts whole months by stepping odtStop back one month at a time until it falls before
		/// odtStart, e.g. from the 15th of one month to the 20th three months later gives 3. Equal
		/// or reversed dates give 0, since the first step already lands before the start.
		/// </summary>
		private static int CalculateDifferenceInMonths(DateTime odtStart, DateTime odtStop)
		{

			int iMonth, iYear;
			int iDifference = 0;
			odtStart = DateTime.FromOADate(odtStart.ToOADate() / 86400.0 * 86400.0);
			odtStop = DateTime.FromOADate(odtStop.ToOADate() / 86400.0 * 86400.0);
			while(true)
			{
				iMonth = odtStop.Month;
				iYear = odtStop.Year;
				if (iMonth == 1)
				{
					iYear--;
					iMonth = 12;
				}
				else
				{
					iMonth--;
				}
				// The day is clamped to the target month's length, e.g. a 31st stepping into a
				// 30-day month becomes the 30th; the time of day is dropped.
				odtStop = new DateTime(iYear,iMonth, Math.Min(odtStop.Day, DateTime.DaysInMonth(iYear, iMonth)));
				if (odtStop < odtStart) break;
				iDifference ++;
			}
			return iDifference;
		}
		
		/// <summary>
		/// Get the Employee AccrualList
		/// </summary>
		/// <param name="UID">Employee ID</param>
		/// <returns>AccrualList of the Employee</returns>
		public static System.Data.DataTable GetAccrualList(string UID)
		{
			int iEmployee;
			iEmployee = System.Convert.ToInt32(UID);
			string strSQL;
			int iTARule;
			strSQL = " SELECT TIMATT FROM EMPLOYEE WHERE ID =" +UID; 
			// The employee's rule ID is passed to CalculateAccrualTime for every row.
			iTARule  = (int)TWDatabase.ReadDataToObject(strSQL);
			strSQL  =   " SELECT * , TASK,NAME AS TASNAME FROM EMPLOYEETIMATTACC " +
				" LEFT OUTER JOIN TASK " +
				" ON EMPLOYEETIMATTACC.TASK = TASK.ID " +
				" WHERE EMPLOYEE=" +UID;
			System.Data.DataTable tableAccrual = TWDatabase.ReadDataToTable(strSQL);
			tableAccrual.Columns.Add("AccrualTime",System.Type.GetType("System.Double"));
			tableAccrual.Columns.Add("String",System.Type.GetType("System.String"));
			SqlConnection Conn = TWDatabase.OpenDatabase();
			if(Conn.State == System.Data.ConnectionState.Closed) Conn.Open();
			bool bMaxExceeded;
			foreach(System.Data.DataRow row in tableAccrual.Rows)
			{
				bMaxExceeded = false;
				// The to-date only bounds temp rows, which are excluded here, so the far-future
				// value does not affect the result.
				row["AccrualTime"] = CalculateAccrualTime(iEmployee,(int)row["TASK"],iTARule,
					false,((DateTime)row["START"]).ToOADate(),new DateTime(2100, 12, 31).ToOADate(),
					ref bMaxExceeded,Conn);
				// F2 rounds to two decimals, e.g. 7.5 shows as 7.50.
				row["String"] = ((double)row["AccrualTime"]).ToString("F2") + " available hours left for  " 
					+row["TASNAME"] + " starting from " 
					+ ((DateTime)row["START"]).ToLongDateString();

			}
			Conn.Close();
			return tableAccrual;
		}

		/// <summary>
		/// Checks each accrual task of the employee's rule, with the pending TEMPTRANS rows between
		/// dtFrom and dtTo included, and returns the name of the first task whose cap would be
		/// exceeded, or null if none. Because temp rows are included, no ADJUSTMENT is written.
		/// </summary>
		public static string CheckAccrue(int iEmployee, DateTime dtFrom, DateTime dtTo)
		{
			string strSQL = "";
			strSQL = " SELECT TASK " +
              " ,(SELECT TIMATT FROM EMPLOYEE WHERE ID = " + iEmployee.ToString()+ " ) AS  RULEID " +
              " , TASK.NAME AS TASNAME  "+
              " FROM TIMATTACC  " +
              "  LEFT OUTER JOIN TASK " +
              " ON TIMATTACC.TASK = TASK.ID " +
              " WHERE TIMATT =  (SELECT TIMATT FROM EMPLOYEE WHERE ID =" + iEmployee.ToString()+")";

			SqlDataReader dtaRead = TWDatabase.ReadDataToReader(strSQL);
			SqlConnection Conn = TWDatabase.OpenDatabase();
			Conn.Open();
			bool bMax ;
			bMax = false;
			while(dtaRead.Read())
			{
				// Rows with a NULL task, rule or task name, which the LEFT JOIN or a missing rule
				// can produce, are skipped.
				if(!dtaRead.IsDBNull(0) && !dtaRead.IsDBNull(1) && !dtaRead.IsDBNull(2))
				{
					CalculateAccrualTime(iEmployee,(int)dtaRead[0],(int)dtaRead[1],true,dtFrom.ToOADate(),dtTo.ToOADate(),ref bMax,Conn);
					if(bMax)
					{
						string sTaskName = (string)dtaRead[2];
						dtaRead.Close();
						Conn.Close();
						return sTaskName;
					}
				}
			}
			dtaRead.Close();
			Conn.Close();
			return null;
		}
	}
}
