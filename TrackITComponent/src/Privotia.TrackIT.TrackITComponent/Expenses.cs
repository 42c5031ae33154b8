/*
 * Reads and writes an employee's expense entries, which live in two tables: TEMPACTEXP rows tied
 * to a SHEET whose STATUS decides editability, and ACTEXP rows, which the merge labels with status
 * A. GetAllExpenseForUser merges both into one DataTable for display. Add, update and delete turn
 * form strings into typed values, pass them to the GetSQLFor... builders and run the resulting
 * text through TWDatabase.ExecuteSQL. Add and update report failure as CONSTANT error codes
 * instead of throwing; delete lets exceptions through.
 */
using System;
using System.ComponentModel;
using System.Data; 
using System.Data.SqlClient;
using System.Globalization;
using System.Web.UI;
using Privotia.TrackIT;

namespace Privotia.TrackIT.TrackITComponent
{
	public class Expenses : System.ComponentModel.Component
    {
        private System.ComponentModel.Container components = null;

        public Expenses(System.ComponentModel.IContainer container){
            container.Add(this);
            InitializeComponent();
        }

        public Expenses(){
            InitializeComponent();
        }

        private void InitializeComponent(){
            components = new System.ComponentModel.Container();
        }
		
        //Expenses - retrieve ALL CATEGORIES
        public static SqlDataReader GetAllCategory()
        {
			// Expense categories are GROUP rows of TYPE 'E' that are not hidden. GROUP is
			// bracketed because it is a reserved word in SQL Server.
			string SQL = "SELECT NAME,ID " +
						 " FROM [GROUP] "+
						 " WHERE TYPE='E' " + 
						 " AND HIDE= 'F' ";
			return TWDatabase.ReadDataToReader(SQL);
		}

        public static SqlDataReader GetTempExpForUser(string strUID, DateTime dtStart, DateTime dtStop){
            // The selected columns are positional and must stay in the order of the DataTable
            // columns built in GetAllExpenseForUser, with STATUS last in slot 15. Style 101
            // renders the date as mm/dd/yyyy text. The yyyyMMdd literals are read by SQL Server
            // the same way under any language setting, and both range ends are inclusive.
            string SQL = "SELECT TEMPACTEXP.ID, TEMPACTEXP.SHEET, PROJECT.NAME AS PRONAME, [GROUP].NAME AS CATEGORY, " +
                " CONVERT(nvarchar,TEMPACTEXP.[DATE],101), TEMPACTEXP.PURORD, TEMPACTEXP.INVNUM, TEMPACTEXP.MARKUP, TEMPACTEXP.AMOUNT, " +
                " TEMPACTEXP.FIXED, TEMPACTEXP.TAX1, TEMPACTEXP.TAX2, " +
                " TEMPACTEXP.[DESC], TEMPACTEXP.REQREI, TEMPACTEXP.BILLABLE " +
                " , SHEET.STATUS AS STATUS" +
                " FROM TEMPACTEXP LEFT OUTER JOIN PROJECT ON TEMPACTEXP.PROJECT = PROJECT.ID " +
                " LEFT OUTER JOIN [GROUP] ON TEMPACTEXP.[GROUP] = [GROUP].ID " +
                " LEFT OUTER JOIN SHEET ON TEMPACTEXP.SHEET=SHEET.ID " +
                " WHERE TEMPACTEXP.EMPLOYEE = "+CommonFunction.SqlInteger(strUID)+
                " AND TEMPACTEXP.[DATE]>='"+dtStart.ToString("yyyyMMdd")+"' " +
                " AND TEMPACTEXP.[DATE]<='"+ dtStop.ToString("yyyyMMdd") +"' " +
                " ORDER BY TEMPACTEXP.[DATE]";

            return TWDatabase.ReadDataToReader(SQL);
        }

        public static SqlDataReader GetExpForUser(string strUID, DateTime dtStart, DateTime dtStop){
            // ACTEXP.ID is selected twice so the second copy fills the SHEET slot, keeping every
            // later column at the same position as in the temp query. There is no STATUS column,
            // so this reader has 15 columns.
            string SQL = "SELECT ACTEXP.ID, ACTEXP.ID, PROJECT.NAME AS PRONAME, [GROUP].NAME AS CATEGORY, " +
                " CONVERT(nvarchar,ACTEXP.[DATE],101), ACTEXP.PURORD, ACTEXP.INVNUM, ACTEXP.MARKUP, ACTEXP.AMOUNT, " +
                " ACTEXP.FIXED, ACTEXP.TAX1, ACTEXP.TAX2, " +
                " ACTEXP.[DESC], ACTEXP.REQREI, ACTEXP.BILLABLE " +
                " FROM ACTEXP LEFT OUTER JOIN PROJECT ON ACTEXP.PROJECT = PROJECT.ID " +
                " LEFT OUTER JOIN [GROUP] ON ACTEXP.[GROUP] = [GROUP].ID " +
                " WHERE ACTEXP.EMPLOYEE = "+CommonFunction.SqlInteger(strUID)+
                " AND ACTEXP.[DATE]>='"+dtStart.ToString("yyyyMMdd")+"' " +
                " AND ACTEXP.[DATE]<='"+ dtStop.ToString("yyyyMMdd") +"' " +
                " ORDER BY ACTEXP.[DATE]";

            return TWDatabase.ReadDataToReader(SQL);
        }

        public static DataTable GetAllExpenseForUser(string strUID, DateTime dtStart, DateTime dtStop)
        {
            // The 19 columns are matched by position to the reader columns, so slots 0 to 14 must
            // follow the SELECT order of both queries.
            DataTable dtExpense = new DataTable();
            dtExpense.Columns.Add("ID", System.Type.GetType("System.Object"));
            dtExpense.Columns.Add("SHEET", System.Type.GetType("System.Object"));
            dtExpense.Columns.Add("project", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("category", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("date", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("purord", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("invnum", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("markup", System.Type.GetType("System.Double"));
            dtExpense.Columns.Add("amount", System.Type.GetType("System.Double"));
            dtExpense.Columns.Add("fixed", System.Type.GetType("System.Double"));
            dtExpense.Columns.Add("tax1", System.Type.GetType("System.Double"));
            dtExpense.Columns.Add("tax2", System.Type.GetType("System.Double"));
            dtExpense.Columns.Add("description", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("reqrei", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("billable", System.Type.GetType("System.String"));
            dtExpense.Columns.Add("edit", System.Type.GetType("System.Boolean"));
            // The expression column computes the client cost; for example, amount 100 with markup
            // 1.15 and fixed 5 gives 120. Taxes are not included.
            dtExpense.Columns.Add("clientcost", System.Type.GetType("System.Double"), "amount*markup+fixed");
            dtExpense.Columns.Add("deletable", System.Type.GetType("System.Boolean"));
            dtExpense.Columns.Add("status", System.Type.GetType("System.String"));

            int iColumnCount = dtExpense.Columns.Count;

            SqlDataReader objReader=null;
            try
            {
                objReader = GetTempExpForUser(strUID, dtStart, dtStop);
                while (objReader.Read())
                {
                    object[] objValues = new object[iColumnCount];
                    // GetValues fills only as many leading slots as the reader has columns. The
                    // temp reader's STATUS lands in slot 15 and is overwritten next. Slot 16 stays
                    // null, so LoadDataRow leaves the expression column to compute itself.
                    objReader.GetValues(objValues);
                    // A pending entry with no sheet (NULL status) or with any status other than U
                    // stays editable and deletable; status U locks it.
                    bool bEditable = objReader.IsDBNull(objReader.GetOrdinal("STATUS")) || ((string)objReader["STATUS"] != "U");
                    objValues[15] = bEditable;
                    objValues[17] = bEditable;
                    // DBNull.ToString gives "", so an entry without a sheet shows an empty status.
                    objValues[18] = objReader["STATUS"].ToString();


                    // The table has no primary key, so LoadDataRow adds every row rather than
                    // merging, and passing true leaves the rows in the Unchanged state.
                    dtExpense.LoadDataRow(objValues, true);
                }
                // The first reader is closed before the second query runs, so only one reader from
                // this method is open at a time.
                objReader.Close();

                objReader = GetExpForUser(strUID, dtStart, dtStop);

                while (objReader.Read())
                {
                    object[] objValues = new object[iColumnCount];
                    objReader.GetValues(objValues);
                    // Rows from ACTEXP can never be edited or deleted here, and they are all shown
                    // with status A.
                    objValues[15] = false;
                    objValues[17] = false;
                    objValues[18] = "A";                    
                    dtExpense.LoadDataRow(objValues, true);

                }
                objReader.Close();

                // Only DefaultView is sorted; the table itself keeps load order, with pending rows
                // first and then ACTEXP rows.
                dtExpense.DefaultView.ApplyDefaultSort = true;
                dtExpense.DefaultView.Sort = "date";

                return dtExpense;
            }
            catch(Exception)
            {
                // The bare throw rethrows with the original stack. The finally block still closes
                // whichever reader is current if a read fails midway.
                throw;
            }
            finally
            {
                if (objReader != null) objReader.Close();
            }	
        }

		
		
		public static int AddTempExpense(Guid id, Guid sheet, string PID, string UID, string CID,
			string strDate, string PURORD, string INVNUM, string AMOUNT, string MARKUP,
			string FIXED, string TAX1, string TAX2, string DESC, bool REQREI, bool BILLABLE)
		{
			try
			{
				int iProjectID = Convert.ToInt32(PID); 
				int iEmployeeID = Convert.ToInt32(UID); 
				int iCategoryID = Convert.ToInt32(CID); 
				// DateTime.Parse reads the date in the current thread culture.
				DateTime dDate = DateTime.Parse(strDate); 
				double dAmount = Convert.ToDouble(AMOUNT); 
				double dMarkup = MARKUP==""?1:Convert.ToDouble(MARKUP); 
				double dFixed = FIXED==""?0:Convert.ToDouble(FIXED); 
				double dTax1 = TAX1==""?0:Convert.ToDouble(TAX1); 
				double dTax2 = TAX2==""?0:Convert.ToDouble(TAX2); 
				Guid guidNewID = Guid.Empty;

				string sSQL = GetSQLForTempExpenseInsert(sheet, 
					iProjectID, iEmployeeID, iCategoryID, dDate, PURORD, 
					INVNUM, dAmount, dMarkup, dFixed, dTax1, dTax2, DESC, REQREI, 
					BILLABLE, out guidNewID);
				// The insert is wrapped in an IF that checks the project, category and employee
				// exist. If any is missing, nothing is written, yet this method still returns
				// ERROR_NOERROR. The generated ID from the out parameter is not returned to the
				// caller.
				TWDatabase.ExecuteSQL(sSQL);

				return CONSTANT.ERROR_NOERROR;
			}
			catch(Exception)
			{
                return CONSTANT.ERROR_GENERAL;
			}
		}
		
		public static int UpdateExpense(Guid id, Guid sheet, string PID, string UID, string CID,
			string strDate, string PURORD, string INVNUM, string AMOUNT, string MARKUP,
			string FIXED, string TAX1, string TAX2, string DESC, bool REQREI, bool BILLABLE)
		{
			try
			{
				int iProjectID = Convert.ToInt32(PID);
				int iEmployeeID = Convert.ToInt32(UID);
				int iCategoryID = Convert.ToInt32(CID);
				DateTime dDate = DateTime.Parse(strDate);
				double dAmount = Convert.ToDouble(AMOUNT);
				double dMarkup = MARKUP==""?1:Convert.ToDouble(MARKUP);
				double dFixed = FIXED==""?0:Convert.ToDouble(FIXED);
				double dTax1 = TAX1==""?0:Convert.ToDouble(TAX1);
				double dTax2 = TAX2==""?0:Convert.ToDouble(TAX2);

				// The UPDATE matches on id alone. An id with no row updates nothing and still
				// reports ERROR_NOERROR, and an empty description keeps the stored one.
				string sSQL = GetSQLForTempExpenseUpdate(id, sheet,
                        iProjectID, iEmployeeID, iCategoryID, dDate, PURORD,
                        INVNUM, dAmount, dMarkup, dFixed, dTax1, dTax2, DESC, REQREI,
                        BILLABLE);
                TWDatabase.ExecuteSQL(sSQL);

				return CONSTANT.ERROR_NOERROR;
			}
			catch(Exception)
			{
                return CONSTANT.ERROR_GENERAL;
			}
		}

		/// <summary>
		/// Unlike add and update, failures here propagate to the caller as exceptions.
		/// </summary>
		public static void DeleteTempExpense(Guid id, Guid guidSheetID)
		{
			string sSQL = GetSQLForTempExpenseDelete(id, guidSheetID);

            TWDatabase.ExecuteSQL(sSQL);
		}


    #region WebPage Generated Functions
	public static SqlDataReader GetEditableExpenseByID(string UID, string ID)
	{
		// SELECT * over the join returns the columns of both TEMPACTEXP and SHEET. A row comes
		// back only when the entry belongs to the employee and its sheet is missing or not in
		// status U. The ID is quoted as text with its quotes doubled.
		string SQL="SELECT * FROM TEMPACTEXP LEFT OUTER " +
			" JOIN  SHEET ON (TEMPACTEXP.SHEET = SHEET.ID)" +
			" WHERE (SHEET.STATUS IS NULL OR SHEET.STATUS<>'U') " +
			" AND TEMPACTEXP.EMPLOYEE="+CommonFunction.SqlInteger(UID)+" AND TEMPACTEXP.ID='" + CommonFunction.SqlText(ID) + "'";
		return TWDatabase.ReadDataToReader(SQL);
	}

    public static string GetSQLForTempExpenseInsert(Guid guidSheetID, int iProjectID, int iEmployeeID, int iCategoryID, DateTime dDate,
            string sPurOrd, string sInvNum, double dAmount, double dMarkup, double dFixed, double dTax1, double dTax2,
            string sDescription, bool bReqRei, bool bBillable, out Guid guidNewID)
    {
        // The IF guard makes the INSERT run only when the project, category and employee IDs all
        // exist; otherwise the batch does nothing without an error.
        string sSQL = "IF (SELECT COUNT(ID) FROM PROJECT WHERE ID=" + iProjectID.ToString();
        sSQL += ") > 0 AND (SELECT COUNT(ID) FROM [GROUP] WHERE ID=" + iCategoryID.ToString();
        sSQL += ") > 0 AND (SELECT COUNT(ID) FROM EMPLOYEE WHERE ID=" + iEmployeeID.ToString() + ") > 0 BEGIN ";
        guidNewID = Guid.NewGuid();
        // VALUES has no column list, so the order here must match TEMPACTEXP's column order.
        // Doubles use the invariant culture so 12.5 is written as 12.5 even where the current
        // culture uses a comma, which would otherwise split it into two values. Booleans are
        // stored as 'T' or 'F'.
        sSQL += "INSERT INTO TEMPACTEXP VALUES ('" + guidNewID.ToString() +
            "','" + guidSheetID.ToString() + "'," + iProjectID.ToString() +
            "," + iEmployeeID.ToString() + "," + iCategoryID.ToString() +
            ",'" + dDate.ToString("yyyyMMdd") + "','" + 
            TWDatabase.FixDBString(sPurOrd) +
            "','" + TWDatabase.FixDBString(sInvNum) +
            "'," + dAmount.ToString(CultureInfo.InvariantCulture) +
            "," + dMarkup.ToString(CultureInfo.InvariantCulture) +
            "," + dFixed.ToString(CultureInfo.InvariantCulture) +
            "," + dTax1.ToString(CultureInfo.InvariantCulture) +
            "," + dTax2.ToString(CultureInfo.InvariantCulture) +
            ",'" + TWDatabase.FixDBString(sDescription) +
            (bReqRei ? "','T'" : "','F'") +
            (bBillable ? ",'T'" : ",'F'") + ") END";

        return sSQL;
    }

    public static string GetSQLForTempExpenseUpdate(Guid guidID, Guid guidSheetID, int iProjectID, int iEmployeeID, int iCategoryID, DateTime dDate,
            string sPurOrd, string sInvNum, double dAmount, double dMarkup, double dFixed, double dTax1, double dTax2,
            string sDescription, bool bReqRei, bool bBillable)
    {
        // Text fields have their single quotes doubled by SqlText. An empty description omits the
        // [DESC] assignment, so the existing description is kept.
        string sSQL = "UPDATE TEMPACTEXP SET SHEET='" + guidSheetID.ToString() +
            "',PROJECT=" + iProjectID.ToString() + ",EMPLOYEE=" + iEmployeeID.ToString() +
            ",[GROUP]=" + iCategoryID.ToString() + ",DATE='" + dDate.ToString("yyyyMMdd") +
            "',PURORD='" + CommonFunction.SqlText(sPurOrd) + "',INVNUM='" + CommonFunction.SqlText(sInvNum) + "',AMOUNT=" + dAmount.ToString(CultureInfo.InvariantCulture) +
            ",MARKUP=" + dMarkup.ToString(CultureInfo.InvariantCulture) + ",FIXED=" + dFixed.ToString(CultureInfo.InvariantCulture) +
            ",TAX1=" + dTax1.ToString(CultureInfo.InvariantCulture) + ",TAX2=" + dTax2.ToString(CultureInfo.InvariantCulture) +
            (bReqRei ? ",REQREI='T'" : ",REQREI='F'") +
            (bBillable ? ",BILLABLE='T'" : ",BILLABLE='F'") +
            (sDescription == "" ? "" : " , [DESC] = '"+CommonFunction.SqlText(sDescription)+"' ")
            + " WHERE ID='" + guidID.ToString() + "'";
        return sSQL;
    }

    public static string GetSQLForTempExpenseDelete(Guid guidID, Guid guidSheetID)
    {
        string sID = guidID.ToString();
        string sSheetID = guidSheetID.ToString();
        // The three statements run as one batch, in this order. The expense row must go first, so
        // that the last step's count of TEMPACTEXP rows on the sheet can reach 0 and the now-empty
        // SHEET row is removed. The matching TEMPCUSTOM row shares the expense ID.
        string sSQL = "DELETE FROM TEMPACTEXP WHERE ID='" + sID + "';";
        sSQL += "DELETE FROM TEMPCUSTOM WHERE ID='" + sID + "';";
        sSQL += "DELETE FROM SHEET WHERE ID='" + sSheetID + "' AND " + 
            "(SELECT COUNT(PROJECT) FROM TEMPACTEXP WHERE SHEET='" + sSheetID + "')=0;";
        return sSQL;
    }

    #endregion

	}
}
