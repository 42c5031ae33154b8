/*
 * Reads and writes per-employee and global preference rows, and builds report data from the time
 * and expense tables. Every method is static: it builds SQL text, hands it to a TWDatabase helper,
 * and either returns the result directly or turns reader rows into a DataTable, string or
 * collection. Preference reads go through GetEmpPref, which loads the stored ranges and then calls
 * CalculateEmpPref to derive their end dates. The report builders UNION ALL the TEMP* tables with
 * the matching saved tables, then regroup. Rows whose project, task or category name comes back
 * blank are folded into separate "Unknown" or "[None]" totals.
 */
namespace Privotia.TrackIT.TrackITComponent {
	using System;
	using System.Data;
	using System.ComponentModel;
	using System.Data.SqlClient;
	using System.Globalization;
	
	/// <summary>
	/// Summary description for Component.
	/// </summary>
	public class Preference : System.ComponentModel.Component {
		/// <summary>
		/// Created in InitializeComponent; no other member of this class reads it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Registers with the given container so that disposing the container also disposes this
		/// component; a null container throws before InitializeComponent runs.
		/// </summary>
		public Preference(System.ComponentModel.IContainer container) {
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}
		public Preference() {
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
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Passes the value through the TWDatabase string helper and wraps the result in single
		/// quotes. Every employee, project, task and assignment id below is compared as a quoted
		/// literal. For example, UID "12" becomes "'" + FixDBString("12") + "'".
		/// </summary>
		private static String SqlLiteral(String value) {
			return "'" + TWDatabase.FixDBString(value) + "'";
		}
	
	
		
		/// <summary>
		/// Reads only the first row of PREFS and copies every column as a string, with NULL mapped
		/// to "". The table must hold at least one row: when Read returns false, the first column
		/// access throws InvalidOperationException.
		/// </summary>
		public static  PREFS  GetPref () {
            PREFS pref = new PREFS();
			String strSELECT = "SELECT * FROM PREFS";
			SqlDataReader r = TWDatabase.ReadDataToReader(strSELECT);
			r.Read();
			// ToString means numeric columns also arrive in their string form, so callers parse
			// them if they need numbers.
			pref.ITEEMP =			r.IsDBNull(r.GetOrdinal("ITEEMP")) ? "" : r["ITEEMP"].ToString();
			pref.ITEEMPS =	r.IsDBNull(r.GetOrdinal("ITEEMPS")) ? "" : r["ITEEMPS"].ToString();
			pref.ITETEA =	r.IsDBNull(r.GetOrdinal("ITETEA")) ? "" : r["ITETEA"].ToString();
			pref.ITETEAS =	r.IsDBNull(r.GetOrdinal("ITETEAS")) ? "" : r["ITETEAS"].ToString();
			pref.ITETAS =	r.IsDBNull(r.GetOrdinal("ITETAS")) ? "" : r["ITETAS"].ToString();
			pref.ITETASS =	r.IsDBNull(r.GetOrdinal("ITETASS")) ? "" : r["ITETASS"].ToString();
			pref.ITEPRO =	r.IsDBNull(r.GetOrdinal("ITEPRO")) ? "" : r["ITEPRO"].ToString();
			pref.ITEPROS =	r.IsDBNull(r.GetOrdinal("ITEPROS")) ? "" : r["ITEPROS"].ToString();
			pref.ITECLI =	r.IsDBNull(r.GetOrdinal("ITECLI")) ? "" : r["ITECLI"].ToString();
			pref.ITECLIS =	r.IsDBNull(r.GetOrdinal("ITECLIS")) ? "" : r["ITECLIS"].ToString();
			pref.ITEREC =	r.IsDBNull(r.GetOrdinal("ITEREC")) ? "" : r["ITEREC"].ToString();
			pref.ITERECS =	r.IsDBNull(r.GetOrdinal("ITERECS")) ? "" : r["ITERECS"].ToString();
			pref.ITEEXP =	r.IsDBNull(r.GetOrdinal("ITEEXP")) ? "" : r["ITEEXP"].ToString();
			pref.ITEEXPS =	r.IsDBNull(r.GetOrdinal("ITEEXPS")) ? "" : r["ITEEXPS"].ToString();
			pref.ITEREG =	r.IsDBNull(r.GetOrdinal("ITEREG")) ? "" : r["ITEREG"].ToString();
			pref.ITEREGS =	r.IsDBNull(r.GetOrdinal("ITEREGS")) ? "" : r["ITEREGS"].ToString();
			pref.ITERAT =	r.IsDBNull(r.GetOrdinal("ITERAT")) ? "" : r["ITERAT"].ToString();
			pref.ITERATS =	r.IsDBNull(r.GetOrdinal("ITERATS")) ? "" : r["ITERATS"].ToString();
			pref.ITEVATCOL1 =	r.IsDBNull(r.GetOrdinal("ITEVATCOL1")) ? "" : r["ITEVATCOL1"].ToString();
			pref.ITEVATCOL2 =	r.IsDBNull(r.GetOrdinal("ITEVATCOL2")) ? "" : r["ITEVATCOL2"].ToString();
			r.Close();
			return pref;
		
		}

        /// <summary>
        /// If several rows match, each Read overwrites the fields, so the last row wins. If none
        /// match, prefs keeps whatever new EMPPREFS() set, and the end dates are still derived from
        /// it below.
        /// </summary>
        public static  EMPPREFS GetEmpPref (String UID) {
            EMPPREFS prefs = new EMPPREFS();
			String strSELECT = "SELECT * FROM EMPPREFS WHERE EMPLOYEE=" + SqlLiteral(UID) ;
			SqlDataReader r = TWDatabase.ReadDataToReader(strSELECT);

			while (r.Read()) {
				prefs.EMPLOYEE =	r.IsDBNull(r.GetOrdinal("EMPLOYEE")) ? 0 : (int) r["EMPLOYEE"];
				// The NULL fallbacks are the same for all five ranges: FROM becomes the current
				// moment, DAYS 6, OFFSET 2 and INC "F". A row with NULL days and offset but INC
				// "T" therefore yields a window from two days before today to four days after
				// today.
				prefs.TDFROM =		r.IsDBNull(r.GetOrdinal("TDFROM")) ? System.DateTime.Now : (DateTime) r["TDFROM"];
				prefs.TDDAYS =		r.IsDBNull(r.GetOrdinal("TDDAYS")) ? 6: (int) r["TDDAYS"];
				prefs.TDOFFSET =	r.IsDBNull(r.GetOrdinal("TDOFFSET")) ? 2 : (int) r["TDOFFSET"];
				prefs.TDINC =		r.IsDBNull(r.GetOrdinal("TDINC")) ? "F" : (string) r["TDINC"];
				prefs.EDFROM =		r.IsDBNull(r.GetOrdinal("EDFROM")) ? System.DateTime.Now : (DateTime) r["EDFROM"];
				prefs.EDDAYS =		r.IsDBNull(r.GetOrdinal("EDDAYS")) ? 6: (int) r["EDDAYS"];
				prefs.EDOFFSET =	r.IsDBNull(r.GetOrdinal("EDOFFSET")) ? 2 : (int) r["EDOFFSET"];
				prefs.EDINC =		r.IsDBNull(r.GetOrdinal("EDINC")) ? "F" : (string) r["EDINC"];
				prefs.RDFROM =		r.IsDBNull(r.GetOrdinal("RDFROM")) ? System.DateTime.Now : (DateTime) r["RDFROM"];
				prefs.RDDAYS =		r.IsDBNull(r.GetOrdinal("RDDAYS")) ? 6: (int) r["RDDAYS"];
				prefs.RDOFFSET =	r.IsDBNull(r.GetOrdinal("RDOFFSET")) ? 2 : (int) r["RDOFFSET"];
				prefs.RDINC =		r.IsDBNull(r.GetOrdinal("RDINC")) ? "F" : (string) r["RDINC"];
				prefs.TSDFROM =		r.IsDBNull(r.GetOrdinal("TSDFROM")) ? System.DateTime.Now : (DateTime) r["TSDFROM"];
				prefs.TSDDAYS =		r.IsDBNull(r.GetOrdinal("TSDDAYS")) ? 6: (int) r["TSDDAYS"];
				prefs.TSDOFFSET =	r.IsDBNull(r.GetOrdinal("TSDOFFSET")) ? 2 : (int) r["TSDOFFSET"];
				prefs.TSDINC =		r.IsDBNull(r.GetOrdinal("TSDINC")) ? "F" : (string) r["TSDINC"];
				prefs.ESDFROM =		r.IsDBNull(r.GetOrdinal("ESDFROM")) ? System.DateTime.Now : (DateTime) r["ESDFROM"];
				prefs.ESDDAYS =		r.IsDBNull(r.GetOrdinal("ESDDAYS")) ? 6: (int) r["ESDDAYS"];
				prefs.ESDOFFSET =	r.IsDBNull(r.GetOrdinal("ESDOFFSET")) ? 2 : (int) r["ESDOFFSET"];
				prefs.ESDINC =		r.IsDBNull(r.GetOrdinal("ESDINC")) ? "F" : (string) r["ESDINC"];
				// The direct casts need each column's SQL type to match exactly (int, datetime,
				// float, character). Any other type throws InvalidCastException instead of falling
				// back to a default.
				prefs.DAYSTART =	r.IsDBNull(r.GetOrdinal("DAYSTART")) ? "" : (string) r["DAYSTART"];
				prefs.ADVMIN =		r.IsDBNull(r.GetOrdinal("ADVMIN")) ? 0 : (double) r["ADVMIN"];
				prefs.ADVMAX =		r.IsDBNull(r.GetOrdinal("ADVMAX")) ? 0 : (double) r["ADVMAX"];
				prefs.DEFVIEW =		r.IsDBNull(r.GetOrdinal("DEFVIEW")) ? "" : (string) r["DEFVIEW"];
				prefs.DETTIM =		r.IsDBNull(r.GetOrdinal("DETTIM")) ? "T" : (string) r["DETTIM"];
			}
			r.Close();
			// The TO fields are never read from the table, so they are only valid after this call;
			// any code that changes a FROM, DAYS, OFFSET or INC value must call CalculateEmpPref
			// again.
			CalculateEmpPref(ref prefs);
			return prefs;
		}
		/// <summary>
		/// Runs the same rule for five ranges (TD, ED, RD, TSD, ESD). When the INC flag is exactly
		/// "T", the start slides to today minus OFFSET; otherwise the stored FROM is kept. In both
		/// cases TO = FROM + DAYS. With today = D, OFFSET 2 and DAYS 6, FROM = D-2 and TO = D+4.
		/// </summary>
		public static void CalculateEmpPref (ref EMPPREFS prefs) {
		
			if (prefs.TDINC == "T" ) {
				// Today has no time part, but a NULL FROM defaulted to Now in GetEmpPref keeps the
				// clock time. So when INC is not "T", TO inherits that time of day.
				prefs.TDFROM = System.DateTime.Today.AddDays(-(prefs.TDOFFSET));
				}
			prefs.TDTO = prefs.TDFROM.AddDays(prefs.TDDAYS);


			if (prefs.EDINC == "T" ) {
				prefs.EDFROM = System.DateTime.Today.AddDays(-(prefs.EDOFFSET));
				}
			prefs.EDTO = prefs.EDFROM.AddDays(prefs.EDDAYS);


			if (prefs.RDINC == "T" ) {
				prefs.RDFROM = System.DateTime.Today.AddDays(-(prefs.RDOFFSET));
			}
			prefs.RDTO = prefs.RDFROM.AddDays(prefs.RDDAYS);


			if (prefs.TSDINC == "T" ) {
				prefs.TSDFROM = System.DateTime.Today.AddDays(-(prefs.TSDOFFSET));
			}
			prefs.TSDTO = prefs.TSDFROM.AddDays(prefs.TSDDAYS);


			if (prefs.ESDINC == "T" ) {
				prefs.ESDFROM = System.DateTime.Today.AddDays(-(prefs.ESDOFFSET));
			}
			prefs.ESDTO = prefs.ESDFROM.AddDays(prefs.ESDDAYS);
		}

		/// <summary>
		/// Returns DataReader with all assignments for an Estimate Report
		/// </summary>

		public static SqlDataReader GetEstimateRS (String UID) {
			String strSELECT ;
			
			// Hours from TRANS and from TEMPTRANS are summed in two separate branches and then
			// summed again outside. Joining both tables in one query would multiply their rows
			// against each other and inflate the totals. TASK.ID<>0 leaves out task 0. An
			// assignment with no transactions in either table gets a NULL ACTHOURS, because SUM of
			// only NULLs is NULL.
			strSELECT =
				  "SELECT ASSID , PROID, PRONAME, TASID, TASNAME, HOURS, ETC, SUM(ACTHOURS) AS ACTHOURS "
				+ "FROM ("
				+ "SELECT ASSIGN.ID AS ASSID ,PROJECT.ID AS PROID, PROJECT.NAME AS PRONAME, TASK.ID AS TASID, TASK.NAME AS TASNAME, ASSIGN.HOURS, ASSIGN.ETC, SUM(TRANS.TOTAL)  AS ACTHOURS "
				+ " FROM TASK INNER JOIN ASSIGN ON TASK.ID = ASSIGN.TASK INNER JOIN PROJECT ON ASSIGN.PROJECT = PROJECT.ID LEFT OUTER JOIN TRANS ON ASSIGN.EMPLOYEE = TRANS.EMPLOYEE AND ASSIGN.PROJECT = TRANS.PROJECT AND ASSIGN.TASK = TRANS.TASK"
				+ " WHERE (ASSIGN.EMPLOYEE = "
				+ SqlLiteral(UID) + " AND TASK.ID<>0 )"
				+ " GROUP BY  ASSIGN.ID ,PROJECT.ID, PROJECT.NAME, TASK.ID, TASK.NAME, ASSIGN.HOURS, ASSIGN.ETC "
				+ " UNION ALL "
				+ "SELECT  ASSIGN.ID AS ASSID, PROJECT.ID AS PROID, PROJECT.NAME AS PRONAME, TASK.ID AS TASID,  TASK.NAME AS TASNAME, ASSIGN.HOURS, ASSIGN.ETC,  SUM(TEMPTRANS.TOTAL) AS ACTHOURS"
				+ " FROM TASK INNER JOIN ASSIGN ON TASK.ID = ASSIGN.TASK INNER JOIN PROJECT ON ASSIGN.PROJECT = PROJECT.ID LEFT OUTER JOIN TEMPTRANS ON ASSIGN.EMPLOYEE = TEMPTRANS.EMPLOYEE AND ASSIGN.PROJECT = TEMPTRANS.PROJECT AND ASSIGN.TASK = TEMPTRANS.TASK"
				+ " WHERE (ASSIGN.EMPLOYEE = " + SqlLiteral(UID) + "  AND TASK.ID<>0  )"
				+ " GROUP BY  ASSIGN.ID ,PROJECT.ID, PROJECT.NAME, TASK.ID, TASK.NAME, ASSIGN.HOURS,  ASSIGN.ETC)"
				+ " DERIVEDTBL "
				+ "GROUP BY ASSID, PRONAME, PROID, TASID, TASNAME, HOURS, ETC"
				+ " ORDER BY PRONAME, TASNAME";
			// The reader is returned open, so the caller owns it and must close it.
			return TWDatabase.ReadDataToReader(strSELECT);
		}
		
		/// <summary>
		/// Updates ETC for assignment with employee(UID), Project(PID) and Task(TID)
		/// </summary>
		///	<param name="PERCENT">Percent Complete</param>
		public static void UpdateETC (String ID, String PID, String TID, String UID, String PERCENT) {
			String strSELECT ;
			String strETC;
			Double dblETC;
			
			// Looks up the planned HOURS of the single assignment that matches all four keys. The
			// cast needs HOURS to come back as a non-null double.
			strSELECT = "SELECT HOURS FROM ASSIGN WHERE EMPLOYEE=" + SqlLiteral(UID) + " AND PROJECT=" + SqlLiteral(PID) + " AND TASK=" + SqlLiteral(TID) + " AND ID=" + SqlLiteral(ID);
			dblETC =  (double)TWDatabase.ReadDataToObject(strSELECT);
			
			// ETC = HOURS * PERCENT / 100; for example, 40 hours at "25" gives 10. Assignments
			// with zero planned hours are left unchanged. PERCENT is parsed with the current
			// culture, but the result is written with the invariant culture so that 7.5 reaches
			// the SQL as "7.5", not "7,5".
			if (dblETC!=0){
				strETC = Convert.ToString (dblETC * (Convert.ToDouble(PERCENT) /100), CultureInfo.InvariantCulture);
				strSELECT = "UPDATE ASSIGN SET ETC=" + strETC + " WHERE ID="+ SqlLiteral(ID) +" AND EMPLOYEE=" + SqlLiteral(UID) + " AND PROJECT=" + SqlLiteral(PID) + " AND  TASK=" + SqlLiteral(TID) ;
				TWDatabase.ExecuteSQL(strSELECT);
			}
		}
		/// <summary>
		/// Updates ReportDate for employee in EMPPREFS
		/// </summary>

		public static void UpdateReportDate (String UID, bool bIsAuto, DateTime dtFrom, int iDays, int iOffset ){
		
			// Stores the report range in the shape GetEmpPref reads back: the flag as "T"/"F"
			// (only "T" slides the window in CalculateEmpPref), and the date as yyyyMMdd, the
			// unseparated form SQL Server reads regardless of its language setting.
			string strUpdate = " UPDATE EMPPREFS SET  RDINC = '";
			strUpdate += bIsAuto ? "T" : "F";
			strUpdate += "'  , RDFROM ='";
			strUpdate += dtFrom.ToString ("yyyyMMdd");
			strUpdate +=  "'  , RDDAYS =";
			strUpdate += iDays.ToString () ;
			strUpdate +=  " , RDOFFSET =";
			strUpdate += iOffset.ToString();
			strUpdate +=  " WHERE EMPLOYEE = ";
			strUpdate += SqlLiteral(UID);
			TWDatabase.ExecuteSQL(strUpdate);
		}
		/// <summary>
		/// Updates Time and Expense Submission Date  for employee in EMPPREFS
		/// </summary>

		public static void UpdateSubmitDate (String UID, 
			bool bIsTAuto, DateTime dtTFrom, int iTDays, int iTOffset,
			bool bIsEAuto, DateTime dtEFrom, int iEDays, int iEOffset ){
		
			// Writes the time (TSD) and expense (ESD) submission ranges in one UPDATE, so both
			// change together for the employee.
			string strUpdate = " UPDATE EMPPREFS SET  TSDINC = '";
			strUpdate += bIsTAuto ? "T" : "F";
			strUpdate += "'  , TSDFROM ='";
			strUpdate += dtTFrom.ToString ("yyyyMMdd");
			strUpdate +=  "'  , TSDDAYS =";
			strUpdate += iTDays.ToString () ;
			strUpdate +=  " , TSDOFFSET =";
			strUpdate += iTOffset.ToString();

			strUpdate += " ,  ESDINC = '";
			strUpdate += bIsEAuto ? "T" : "F";
			strUpdate += "'  , ESDFROM ='";
			strUpdate += dtEFrom.ToString ("yyyyMMdd");
			strUpdate +=  "'  , ESDDAYS =";
			strUpdate += iEDays.ToString () ;
			strUpdate +=  " , ESDOFFSET =";
			strUpdate += iEOffset.ToString();

			strUpdate +=  " WHERE EMPLOYEE = ";
			strUpdate += SqlLiteral(UID);
			TWDatabase.ExecuteSQL(strUpdate);
		}
		public static void UpdateOptions (String UID, 
			DateTime dtTDF, int iTDD , int iTDO , bool bTDI , //time date
			DateTime dtEDF, int iEDD , int iEDO , bool bEDI , // expense date
			String DayStart,  String DefaultView,
			bool bDetailed , String strPassword) { //options

			// Builds two statements in one batch: first the time and expense date ranges plus the
			// day start, default view and detail flag on EMPPREFS.
			string strUpdate = "UPDATE EMPPREFS SET  TDFROM='";
			strUpdate +=dtTDF.ToString ("yyyyMMdd");
			strUpdate += "' , TDDAYS=";
			strUpdate += iTDD.ToString();
			strUpdate +=  "  ,  TDOFFSET=" ;
			strUpdate +=  iTDO.ToString();
			strUpdate +=  " , TDINC='";
			strUpdate += bTDI ? "T" : "F" ;
			strUpdate +=  "'  , EDFROM='";
			strUpdate += dtEDF.ToString ("yyyyMMdd");
			strUpdate += "' , EDDAYS=";
			strUpdate += iEDD.ToString();
			strUpdate +=  "  ,  EDOFFSET=" ;
			strUpdate +=  iEDO.ToString();
			strUpdate +=  " , EDINC='";
			strUpdate += bEDI ? "T" : "F" ;
			strUpdate +=  "'  , DAYSTART='";
			strUpdate += TWDatabase.FixDBString(DayStart);
			strUpdate +=  "' ,  DEFVIEW='";
			strUpdate += TWDatabase.FixDBString(DefaultView);
			strUpdate +=  "' , DETTIM='";
			strUpdate += bDetailed ? "T" : "F" ;
			strUpdate +=  "'   WHERE EMPLOYEE=";
			strUpdate += SqlLiteral(UID);
			// The trailing separator lets the optional password UPDATE below be appended to the
			// same batch.
			strUpdate +=  " ; ";

			// An empty string keeps the current password. Otherwise the encrypted text is passed
			// through the TWDatabase string helper before being quoted.
			if (strPassword != "") {
				strUpdate = strUpdate + "UPDATE EMPLOYEE SET PASSWORD = '" + TWDatabase.FixDBString(Encryption.Encrypt(strPassword)) + "'  WHERE ID=" + SqlLiteral(UID);
			}

			TWDatabase.ExecuteSQL(strUpdate);

			
		}

		/// <summary>
		/// Collects the NAME/VALUE template rows of one link type that are global (EMPLOYEE=0) or
		/// belong to UID. A UID of "" restricts the result to global rows. NameValueCollection.Add
		/// keeps duplicate names by adding another value under the same key, so Get returns them
		/// comma-joined.
		/// </summary>
		public static System.Collections.Specialized.NameValueCollection GetCustomFieldsTemplate (String UID , String sType) {
			System.Collections.Specialized.NameValueCollection co_ret = 
				new System.Collections.Specialized.NameValueCollection ();
			String strSELECT = "SELECT * FROM CUSTOMTEMPLATE WHERE LINKTYPE='" + TWDatabase.FixDBString(sType) + "' AND (EMPLOYEE=0 " + (UID=="" ? "" : " OR EMPLOYEE=" + SqlLiteral(UID)) + ")" ;
			SqlDataReader r = null;
			try
			{
				r = TWDatabase.ReadDataToReader(strSELECT);
				while (r.Read())
				{
					String name , value;
					if (r.IsDBNull(r.GetOrdinal("NAME"))) name = "";
					else  name = r.GetString (r.GetOrdinal("NAME"));
					
					if (r.IsDBNull(r.GetOrdinal("VALUE"))) value = "";
					else  value = r.GetString (r.GetOrdinal("VALUE"));
		
					co_ret.Add(name , value);
				}
				return co_ret;
			}
			catch (System.Exception )
			{
				// Any failure returns null, while a query with no rows returns an empty
				// collection, so callers can tell the two apart.
				return  null;
			}
			finally
			{
				if (r != null) r.Close();
			}
		}

		/// <summary>
		/// Returns name and value on alternating lines, each ending in "\n"; for example, two
		/// fields give "A\n1\nB\n2\n". With an item ID, the item's own TEMPCUSTOM values come
		/// first, and template rows whose NAME the item lacks fill the gaps. UNION removes
		/// duplicate pairs, and there is no ORDER BY, so line order is whatever the server returns.
		/// </summary>
		public static String GetCustomFields (String sItemID , String sType) {
			string ret = "";
			String strSELECT = "";
			if (sItemID == "") {
				strSELECT = "SELECT NAME,VALUE FROM CUSTOMTEMPLATE WHERE LINKTYPE='" + TWDatabase.FixDBString(sType) + "'";

			} else {
				strSELECT="SELECT NAME,VALUE FROM TEMPCUSTOM WHERE   ID='" + 
					TWDatabase.FixDBString(sItemID) + 
					"'  UNION SELECT NAME,VALUE FROM CUSTOMTEMPLATE WHERE NAME NOT IN "
					+ " (SELECT NAME FROM TEMPCUSTOM WHERE  ID='"
					+ TWDatabase.FixDBString(sItemID) + 
					"' )";
			}
			SqlDataReader r = null;
			try
			{
				r = TWDatabase.ReadDataToReader(strSELECT);
				while (r.Read())
				{
					String name , value;
					if (r.IsDBNull(r.GetOrdinal("NAME"))) name = "";
					else  name = r.GetString (r.GetOrdinal("NAME"));
					
					if (r.IsDBNull(r.GetOrdinal("VALUE"))) value = "";
					else  value = r.GetString (r.GetOrdinal("VALUE"));
		
					ret = ret + name + "\n" + value + "\n" ;
				}
				return ret;
			}
			catch (System.Exception )
			{
				// Errors give "", which is indistinguishable from an item with no fields.
				return "";
			}
			finally
			{
				if (r != null) r.Close();
			}
		}

		/// <summary>
		/// Same output format as GetCustomFields, but with an item ID only the item's own
		/// TEMPCUSTOM rows are returned, with no template values filled in.
		/// </summary>
		public static String GetCustomFieldsForBulktime (String sItemID , String sType) {
			string ret = "";
			String strSELECT = "";
			if (sItemID == "") {
				strSELECT = "SELECT NAME,VALUE FROM CUSTOMTEMPLATE WHERE LINKTYPE='" + TWDatabase.FixDBString(sType) + "'";
			} else {
				strSELECT = "SELECT NAME,VALUE FROM TEMPCUSTOM WHERE   ID='" + TWDatabase.FixDBString(sItemID) + "' ";
			}
			SqlDataReader r = null;
			try
			{
				r = TWDatabase.ReadDataToReader(strSELECT);
				while (r.Read())
				{
					String name , value;
					if (r.IsDBNull(r.GetOrdinal("NAME"))) name = "";
					else  name = r.GetString (r.GetOrdinal("NAME"));
					
					if (r.IsDBNull(r.GetOrdinal("VALUE"))) value = "";
					else  value = r.GetString (r.GetOrdinal("VALUE"));
		
					ret = ret + name + "\n" + value + "\n" ;
				}
				return ret;
			}
			catch (System.Exception )
			{
				return "";
			}
			finally
			{
				if (r != null) r.Close();
			}
		}

		/// <summary>
		/// Updates ReportDate for employee in EMPPREFS
		/// </summary>
		public static void UpdateReportDateRange (String UID, DateTime dtStart  , DateTime dtStop ,bool bAuto) {
		
			// RDDAYS is the whole number of days from start to stop, truncated by TimeSpan.Days;
			// for example, a start 7 days and 6 hours before stop stores 7.
			string strUpdate = " UPDATE EMPPREFS SET   RDFROM = '";
			strUpdate += dtStart.ToString ("yyyyMMdd");
			strUpdate += "'  , RDDAYS = ";
			strUpdate += dtStop.Subtract(dtStart).Days.ToString();
			strUpdate += " , RDINC = '";
			strUpdate += bAuto ? "T" : "F";
			strUpdate += "'";

			// In auto mode RDOFFSET is set to the number of days from the start to today.
			// CalculateEmpPref then rebuilds the same-length window relative to each later today:
			// a start 3 days ago stores offset 3, so next week's window starts 3 days before that
			// day. Without auto, the stored offset is left as it was.
			if (bAuto)
			{
				strUpdate += " , RDOFFSET = " + System.DateTime.Today.Subtract(dtStart).Days.ToString() + "  ";
			}

			strUpdate += " WHERE EMPLOYEE = " + SqlLiteral(UID);

			TWDatabase.ExecuteSQL(strUpdate);
		}

		/// <summary>
		/// Gets employeename by pasing uid
		/// </summary>
		public static String GetEmpNameById (String UID) {
			// Joins the trimmed first and last names with three spaces. If either column is NULL
			// the concatenation can yield NULL, and the failed cast or any other exception is
			// turned into "".
			string strSelect = " SELECT RTRIM([FIRST])+'   '+RTRIM([LAST]) AS NAME FROM EMPLOYEE ";
			strSelect += " WHERE ID = "  + SqlLiteral(UID);

			try
			{
				Object oName = TWDatabase.ReadDataToObject(strSelect);
				return oName==null ? "" : (string) oName;
				
			}
			catch (System.Exception )
			{
				return "";
			}
		}
        
        /// <summary>
        /// The values 1 to 9 follow the column order of the DataTable that GetTransSummaryRS builds
        /// (PROID first, PERCOM last), so each value is that column's index plus one.
        /// </summary>
        public enum enumOrderOfTranSummary
        {
            PROID = 1,
            PRONAME = 2,
            PROTARGET = 3,
            TASID = 4,
            TASNAME = 5,
            TOTAL = 6,
            ESTTOTAL = 7,
            ETC = 8,
            PERCOM = 9

        };
        
        /// <summary>
		/// Returns projectwise hour totals for summary report.
		/// </summary>
		public static DataTable GetTransSummaryRS(String UID,DateTime dtStart ,DateTime dtStop){
			String strTempSelect , strSavedSelect , strSelect ;
			
			// build select for temptrans table
			strTempSelect =
				" SELECT TEMPTRANS.PROJECT AS PROID, PROJECT.NAME AS PRONAME, "
				+ " PROJECT.TARGET AS PROTARGET, TEMPTRANS.TASK AS TASID, TASK.NAME AS TASNAME, "
				+ " SUM(TEMPTRANS.TOTAL) AS TOTAL,ASSIGN.HOURS AS ESTTOTAL, ASSIGN.ETC AS ETC "
				+ " FROM TEMPTRANS LEFT OUTER JOIN PROJECT ON TEMPTRANS.PROJECT=PROJECT.ID "
				+ " LEFT OUTER JOIN TASK ON TEMPTRANS.TASK=TASK.ID "
				+ " LEFT OUTER JOIN ASSIGN ON TEMPTRANS.TASK=ASSIGN.TASK "
				+ " AND TEMPTRANS.PROJECT=ASSIGN.PROJECT AND TEMPTRANS.EMPLOYEE=ASSIGN.EMPLOYEE "
				+ " WHERE TEMPTRANS.EMPLOYEE=" + SqlLiteral(UID) +" AND TEMPTRANS.DATE>='"
				+ dtStart.ToString ("yyyyMMdd")
				+ "' AND TEMPTRANS.DATE<='" + dtStop.ToString ("yyyyMMdd") + "' " 
				+" GROUP BY TEMPTRANS.PROJECT,PROJECT.NAME,PROJECT.TARGET,TEMPTRANS.TASK, "
				+ " TASK.NAME,ASSIGN.HOURS,ASSIGN.ETC ";
			// build select for trans table
			strSavedSelect = 
				" SELECT TRANS.PROJECT AS PROID, PROJECT.NAME AS PRONAME, "
				+ " PROJECT.TARGET AS PROTARGET, TRANS.TASK AS TASID, TASK.NAME AS TASNAME, "
				+ " SUM(TRANS.TOTAL) AS TOTAL,ASSIGN.HOURS AS ESTTOTAL, ASSIGN.ETC AS ETC "
				+ " FROM TRANS LEFT OUTER JOIN PROJECT ON TRANS.PROJECT=PROJECT.ID "
				+ " LEFT OUTER JOIN TASK ON TRANS.TASK=TASK.ID "
				+ " LEFT OUTER JOIN ASSIGN ON TRANS.TASK=ASSIGN.TASK "
				+ " AND TRANS.PROJECT=ASSIGN.PROJECT AND TRANS.EMPLOYEE=ASSIGN.EMPLOYEE "
				+ " WHERE TRANS.EMPLOYEE=" + SqlLiteral(UID) +" AND TRANS.DATE>='" 
				+ dtStart.ToString ("yyyyMMdd") 
				+ "' AND TRANS.DATE<='" + dtStop.ToString ("yyyyMMdd") + "' " 
				+" GROUP BY TRANS.PROJECT,PROJECT.NAME,PROJECT.TARGET,TRANS.TASK, "
				+ " TASK.NAME,ASSIGN.HOURS,ASSIGN.ETC ";
			// build select for union of temptrans and trans table
			strSelect = "SELECT PROID, PRONAME, PROTARGET, TASID, TASNAME, SUM(TOTAL) AS TOTAL , ESTTOTAL, ETC FROM  ("
				+ strTempSelect 
				+ "  UNION ALL  "						// union of unsaved and saved records
				+ strSavedSelect 
				+ " )  DERIVEDTBL GROUP BY PROID, PRONAME, PROTARGET, TASID, TASNAME, ESTTOTAL, ETC "
				+ "   ORDER BY PRONAME, TASNAME, PROID\t"; // order by project and task name
			
			// find total per task and create a new datatable
			// loop around datareader
			// when change in projectid 
			//	check if total of unknown towards saved for priovisdus project
			//  if yes craete a new record and bind projectname and save it to the datatable
			//  set temp for new proj id , reset temp to 0
			
			// in loop 
			//	if protasname is null then accumulate
			//  else write row to datatable
			// after loop 
			//	if total of unknown >0 then crete a row and save it to datsble

			SqlDataReader r=null;
			try
			{
                r = TWDatabase.ReadDataToReader(strSelect);
                // dblTempStore holds the hours of the current project whose task name is blank,
                // and dblTotalUnkowntasks holds the hours of rows with no project name. iTmpProjId
                // starts at -1 so the first row always opens a new project group.
                double dblTotalUnkowntasks = 0, dblTempStore = 0;
                string strProName = "", strTempProName = "", strProTasName = "";
                int iTmpProjId = -1, iProId;
                DataTable dtSummary = new DataTable ();
				dtSummary.Columns.Add ("PROID", System.Type.GetType ("System.Int32"));
				dtSummary.Columns.Add ("PRONAME", System.Type.GetType ("System.String"));
				dtSummary.Columns.Add ("PROTARGET", System.Type.GetType ("System.Int32"));
				dtSummary.Columns.Add ("TASID", System.Type.GetType ("System.Int32"));
				dtSummary.Columns.Add ("TASNAME", System.Type.GetType ("System.String"));
				dtSummary.Columns.Add ("TOTAL", System.Type.GetType ("System.Double"));
				dtSummary.Columns.Add ("ESTTOTAL", System.Type.GetType ("System.Double"));
				dtSummary.Columns.Add ("ETC", System.Type.GetType ("System.Double"));
				dtSummary.Columns.Add ("PERCOM", System.Type.GetType ("System.Double"));

				while (r.Read()) 
				{
					strProName = r["PRONAME"].ToString();
					strProTasName = r["TASNAME"].ToString();
					iProId = (int)r["PROID"];
					// Grouping relies on one project's rows arriving together. The ORDER BY gives
					// this when project names are distinct, because rows are sorted by name before
					// id.
					if (iProId != iTmpProjId)
					{
						// On a project change, any blank-task hours of the previous project are
						// emitted as one TASID -1 "Unknown" row. ETC is not set, so it stays
						// DBNull.
						if (dblTempStore > 0)
						{
							DataRow dr = dtSummary.NewRow();
							dr["PROID"] = iTmpProjId;
							dr["PRONAME"] = strTempProName;
							dr["PROTARGET"] = 0;
							dr["TASID"] = -1;
							dr["TASNAME"] = "Unknown";
							dr["TOTAL"] = dblTempStore;
							dr["ESTTOTAL"] = 0;
							dr["PERCOM"] = 0;
							dtSummary.Rows.Add(dr);
						}
						iTmpProjId = iProId;
						strTempProName = strProName;
						dblTempStore = 0;
					}
						// For example, project A with a blank-task row of 2 hours and a "Build"
						// row of 5 hours yields A/Build 5 straight away, then A/Unknown 2 when the
						// next project starts. A rows with a blank project name go to the overall
						// unknown total instead.
						if (strProName != "")
						{
							if (strProTasName != "")
							{
								double dblEstimate = r.IsDBNull(r.GetOrdinal("ESTTOTAL")) ? 0 : (double) r["ESTTOTAL"];
								double dblETC = r.IsDBNull(r.GetOrdinal("ETC")) ? 0 : (double) r["ETC"];
								double dblPercent;
								// PERCOM = ETC / ESTTOTAL * 100, which reverses UpdateETC: 40
								// planned hours with ETC 10 gives 25. A zero on either side gives
								// 0, which avoids dividing by zero.
								if (dblEstimate == 0 || dblETC == 0)
									dblPercent = 0;
								else
									dblPercent = (dblETC / dblEstimate) * 100;
								DataRow dr = dtSummary.NewRow();
								dr["PROID"] = iProId;
								dr["PRONAME"] = strProName;
								dr["PROTARGET"] = (int)r["PROTARGET"];
								dr["TASID"] = (int)r["TASID"];
								dr["TASNAME"] = strProTasName;
								dr["TOTAL"] = (double) r["TOTAL"];
								dr["ESTTOTAL"] = dblEstimate;
								dr["ETC"] = dblETC;
								dr["PERCOM"] = dblPercent;
								dtSummary.Rows.Add(dr);
							}
							else
								dblTempStore += (double) r["TOTAL"];
						}
						else
							dblTotalUnkowntasks += (double) r["TOTAL"];

				}
                // The last project has no following change to trigger its flush, so its pending
                // blank-task hours are emitted here.
                r.Close();
				if (dblTempStore > 0)
				{
					DataRow drTemp = dtSummary.NewRow();
					drTemp["PROID"] = iTmpProjId;
					drTemp["PRONAME"] = strTempProName;
					drTemp["PROTARGET"] = 0;
					drTemp["TASID"] = -1;
					drTemp["TASNAME"] = "Unknown";
					drTemp["TOTAL"] = dblTempStore;
					drTemp["ESTTOTAL"] = 0;
					drTemp["PERCOM"] = 0;
					dtSummary.Rows.Add(drTemp);
				}

				// if total unknown >0 then add projec=-1 and attach the totals
				if (dblTotalUnkowntasks >0){
					DataRow dr = dtSummary.NewRow();
					// The project-less total gets PROID -1; TASID and ETC stay DBNull.
					dr["PROID"] = -1;
					dr["PRONAME"] = "Unknown";
					dr["PROTARGET"] = 0;
					dr["TOTAL"] = dblTotalUnkowntasks;
					dr["ESTTOTAL"] = 0;
					dr["PERCOM"] = 0;
					dtSummary.Rows.Add(dr);
				}
				return dtSummary;
			}
			catch (System.Exception )
			{
				// Any failure, including a cast of an unexpected column type, returns null, so
				// callers must check for null before binding.
				return null ;
			}
            finally
            {
                // Close reader if not null
                if (r != null)
                {
                    r.Close();
                }
            }
		}

		/// <summary>
		/// Totals hours per task across TEMPTRANS and TRANS within the date range, both ends
		/// inclusive. Tasks with no TASK row come back with a NULL name and are summed into a
		/// single "Unknown" row added last. Named rows have no ORDER BY, so their order is whatever
		/// the server returns.
		/// </summary>
		public static DataTable GetTransTaskSummaryRS (String UID, DateTime dtStart ,DateTime dtStop)
		{
			String  strSelctTemp,  strSelectSaved , strTotalQuery;
			double dblTotalUnknown = 0;

			strSelctTemp = 
				"SELECT TASK.NAME AS TASNAME, TASK.ID AS TASID , SUM(TEMPTRANS.TOTAL) AS TOTAL "
				+" FROM TEMPTRANS LEFT OUTER JOIN TASK ON "
				+" TEMPTRANS.TASK=TASK.ID  "
				+" WHERE TEMPTRANS.EMPLOYEE=" + SqlLiteral(UID) 
				+ " AND TEMPTRANS.DATE>='" + dtStart.ToString ("yyyyMMdd") 
				+"'  AND TEMPTRANS.DATE<='" + dtStop.ToString ("yyyyMMdd") 
				+"'  GROUP BY TASK.ID, TASK.NAME";

			strSelectSaved = 
				"SELECT TASK.NAME AS TASNAME, TASK.ID AS TASID , SUM(TRANS.TOTAL) AS TOTAL "
				+" FROM TRANS LEFT OUTER JOIN TASK ON "
				+" TRANS.TASK=TASK.ID  "
				+" WHERE TRANS.EMPLOYEE=" + SqlLiteral(UID) 
				+ " AND TRANS.DATE>='" + dtStart.ToString ("yyyyMMdd") 
				+"'  AND TRANS.DATE<='" + dtStop.ToString ("yyyyMMdd") 
				+"'  GROUP BY TASK.ID, TASK.NAME";
		
			//build query
			strTotalQuery = " SELECT TASNAME, TASID , SUM(TOTAL) AS TOTAL "
				+ " FROM ( "
				+strSelctTemp
				+ " UNION ALL "
				+ strSelectSaved 
				+ " ) DERIVEDTBL GROUP BY TASID , TASNAME   ";
			String strTaskName = "";
			SqlDataReader r = null;
			try
			{
				r = TWDatabase.ReadDataToReader(strTotalQuery);
				DataTable dt = new DataTable();
				dt.Columns.Add ("TASNAME", System.Type.GetType ("System.String"));
				dt.Columns.Add ("TOTAL", System.Type.GetType ("System.Double"));

				while (r.Read())
				{
					// ToString on a DBNull gives "", which is what routes missing task names to
					// the unknown total.
					strTaskName = r["TASNAME"].ToString();
					if (strTaskName == "")
						dblTotalUnknown += (double) r["TOTAL"];
					else 
					{
						DataRow drRow  = dt.NewRow();
						drRow["TASNAME"] = strTaskName;
						drRow["TOTAL"] = (double) r["TOTAL"];
						dt.Rows.Add (drRow);
					}
				}
                r.Close();

				if (dblTotalUnknown >0)
				{
					DataRow drUnknown  = dt.NewRow();
					drUnknown["TASNAME"] = "Unknown";
					drUnknown["TOTAL"] = dblTotalUnknown;
					dt.Rows.Add (drUnknown);
				}
				return dt;
			}
			catch (System.Exception )
			{
				return null;
			}
			finally
			{
				if (r != null)
					r.Close();
			}
		}

        /// <summary>
		/// Returns list of expenses for summary report
		/// </summary>
		public static DataTable GetExpenseList(string UID,DateTime  dtStart,DateTime dtStop)
		{
			// The same column list is selected from TEMPACTEXP and ACTEXP so UNION ALL can stack
			// them. Dates are inclusive on both ends, and a NULL project or category name stays
			// DBNull in the returned table.
			string strTemp = "SELECT PROJECT.NAME AS PRONAME, [GROUP].NAME AS CATNAME, "
				+ " TEMPACTEXP.PROJECT,TEMPACTEXP.[GROUP],TEMPACTEXP.[DATE] , "
				+ " TEMPACTEXP.PURORD , TEMPACTEXP.INVNUM , TEMPACTEXP.AMOUNT, TEMPACTEXP.[DESC] "
				+ " FROM (TEMPACTEXP LEFT OUTER JOIN PROJECT ON TEMPACTEXP.PROJECT=PROJECT.ID ) "
				+ " LEFT OUTER JOIN [GROUP] ON [GROUP].ID=TEMPACTEXP.[GROUP] "
				+ "  WHERE EMPLOYEE=" + SqlLiteral(UID)
				+ " AND TEMPACTEXP.[DATE]>='" + dtStart.ToString("yyyyMMdd")
				+ "'  AND TEMPACTEXP.[DATE]<='" + dtStop.ToString("yyyyMMdd") 
				+ "' "
				;
			string strSaved = "SELECT PROJECT.NAME AS PRONAME, [GROUP].NAME AS CATNAME,  "
				+ " ACTEXP.PROJECT,ACTEXP.[GROUP],ACTEXP.[DATE] , "
				+ " ACTEXP.PURORD , ACTEXP.INVNUM , ACTEXP.AMOUNT, ACTEXP.[DESC] "
				+ " FROM (ACTEXP LEFT OUTER JOIN PROJECT ON ACTEXP.PROJECT=PROJECT.ID ) "
				+ " LEFT OUTER JOIN [GROUP] ON [GROUP].ID=ACTEXP.[GROUP] "
				+ "  WHERE EMPLOYEE=" + SqlLiteral(UID)
				+ " AND ACTEXP.[DATE]>='" + dtStart.ToString("yyyyMMdd") 
				+ "'  AND ACTEXP.[DATE]<='" + dtStop.ToString("yyyyMMdd") 
				+ "' "
				;
			
		
			// build  querystring for unantion of tmp and actual exp
			string strSelect = " SELECT * FROM ( "
				+ strTemp
				+ " UNION ALL  " 
				+ strSaved 
				+ " )  DERIVEDTBL ORDER BY [DATE] , PRONAME , AMOUNT ";
			
			// Orders the combined rows by date, then project name, then amount.
			return TWDatabase.ReadDataToTable (strSelect);

		}
		/// <summary>
		/// Returns datatable with projectwise repgroped result
		/// </summary>
		public static DataTable GetExpenseSummaryRS(String UID ,DateTime dtStart,DateTime dtStop)
		{
			
			// Groups expense totals by project and category from both expense tables and regroups
			// the union. This feeds the same project-break pass as GetTransSummaryRS.
			string strSELECTTemp = "SELECT PROJECT.ID AS PROID,PROJECT.NAME AS PRONAME,SUM(TEMPACTEXP.AMOUNT) AS TOTAL, "
				+ " [GROUP].NAME AS CATNAME , [GROUP].ID AS CATID FROM TEMPACTEXP "
				+ "  LEFT OUTER JOIN PROJECT ON TEMPACTEXP.PROJECT=PROJECT.ID "
				+ "  LEFT OUTER JOIN [GROUP] ON TEMPACTEXP.[GROUP]=[GROUP].ID "
				+ " WHERE  TEMPACTEXP.EMPLOYEE=" + SqlLiteral(UID)
				+ " AND TEMPACTEXP.DATE>='" + dtStart.ToString("yyyyMMdd") 
				+ "'  AND TEMPACTEXP.DATE<='" + dtStop.ToString("yyyyMMdd") 
				+ "'  GROUP BY PROJECT.ID,PROJECT.NAME,[GROUP].ID,[GROUP].NAME "
				;
			string strSELECTSaved = "SELECT PROJECT.ID AS PROID,PROJECT.NAME AS PRONAME,SUM(ACTEXP.AMOUNT) AS TOTAL, "
				+ " [GROUP].NAME AS CATNAME , [GROUP].ID AS CATID "
				+ " FROM ACTEXP "
				+ "  LEFT OUTER JOIN PROJECT ON ACTEXP.PROJECT=PROJECT.ID "
				+ "  LEFT OUTER JOIN [GROUP] ON ACTEXP.[GROUP]=[GROUP].ID "
				+ " WHERE  ACTEXP.EMPLOYEE=" + SqlLiteral(UID)
				+ " AND ACTEXP.DATE>='" + dtStart.ToString("yyyyMMdd") 
				+ "'  AND ACTEXP.DATE<='" + dtStop.ToString("yyyyMMdd") 
				+ "'  GROUP BY PROJECT.ID,PROJECT.NAME,[GROUP].ID,[GROUP].NAME "
				;
			// build  querystring for unantion of tmp and actual exp
			string strSELECT = " SELECT PROID,PRONAME,SUM(TOTAL) AS TOTAL , CATNAME,CATID "
				+ " FROM ( " 
				+ strSELECTTemp 
				+ " UNION ALL " 
				+ strSELECTSaved 
				+ " )  DERIVEDTBL GROUP BY PROID,PRONAME,CATID,CATNAME "
				+ " ORDER BY PRONAME , CATNAME "
				;
			// dblTemp holds the current project's blank-category amounts and dblTotalUnkown holds
			// amounts with no project name. The group id starts at 0, the same value a NULL PROID
			// maps to below.
			double dblTotalUnkown = 0 , dblTemp = 0;
			string strProname = "" , strTemp = "" , strCatname ="" ;
			int iTmpProid = 0 , iProid = 0;


			DataTable dtSummary = new DataTable();
			dtSummary.Columns.Add("PROID", System.Type.GetType("System.Int32"));
			dtSummary.Columns.Add("PRONAME", System.Type.GetType("System.String")) ;
			dtSummary.Columns.Add("TOTAL", System.Type.GetType("System.Double")) ;
			dtSummary.Columns.Add("CATNAME", System.Type.GetType("System.String")) ;
			SqlDataReader r = null;
			try
			{
				r = TWDatabase.ReadDataToReader(strSELECT);
				while (r.Read())
				{
					strProname = r["PRONAME"].ToString();
					strCatname = r["CATNAME"].ToString();
					iProid = r.IsDBNull(r.GetOrdinal("PROID")) ? 0 : (int) r["PROID"];
					// On a project change, the previous project's blank-category amount is emitted
					// as a "[None]" category row.
					if (iProid != iTmpProid)
					{
						if (dblTemp > 0)
						{
							DataRow drNew = dtSummary.NewRow();
							drNew["PROID"] = iTmpProid;
							drNew["PRONAME"] = strTemp;
							drNew["TOTAL"] = dblTemp;
							drNew["CATNAME"] = "[None]";
							dtSummary.Rows.Add (drNew);
						}
						iTmpProid = iProid;
						strTemp = strProname;
						dblTemp = 0;
					}
						
					// Named categories become rows at once. A blank category adds to the project's
					// "[None]" amount, and a blank project adds to the single "Unknown" total.
					if (strProname != "")
					{
						if (strCatname != "")
						{
							DataRow drNewRow = dtSummary.NewRow();
							drNewRow["PROID"] = iProid;
							drNewRow["PRONAME"] = strProname;
							drNewRow["TOTAL"] = (double) r["TOTAL"];
							drNewRow["CATNAME"] = strCatname;
							dtSummary.Rows.Add (drNewRow);
						}
						else 
							dblTemp += (double) r["TOTAL"];
					}
					else
						dblTotalUnkown += (double) r["TOTAL"];

				}
				r.Close();

				// Flushes the last project's "[None]" amount, which no further project change
				// would emit.
				if (dblTemp > 0 )
				{
					DataRow drNewCat =  dtSummary.NewRow();
					drNewCat["PROID"] = iTmpProid;
					drNewCat["PRONAME"] = strTemp;
					drNewCat["TOTAL"] =  dblTemp;
					drNewCat["CATNAME"] = "[None]";
					dtSummary.Rows.Add (drNewCat);
				}

				// Project-less amounts become one row with PROID 0 and a single-space CATNAME.
				if (dblTotalUnkown >0)
				{
					DataRow drTemp =  dtSummary.NewRow();
					drTemp["PROID"] = 0;
					drTemp["PRONAME"] = "Unknown";
					drTemp["TOTAL"] =  dblTotalUnkown;
					drTemp["CATNAME"] = " ";
					dtSummary.Rows.Add (drTemp);
				}
				return dtSummary;
			}
			catch (System.Exception )
			{
				return null ;
			}
			finally
			{
				if (r != null) r.Close();
			}
		}

		/// <summary>
		/// Returns datatable with totals per category for expense summary report
		/// </summary>
		public static DataTable GetExpenseCategoryRS(string UID , DateTime dtStart ,DateTime dtStop)
		{
			// Totals expense amounts per category name across ACTEXP and TEMPACTEXP, both date
			// ends inclusive. The outer GROUP BY merges each category's saved and unsaved sums,
			// and all NULL names fall into one group.
			double dblUnknown= 0;
			string strSaved , strUnsaved , strSelect , strCatname ;
			
			// querystring for saved exp
			strSaved = "SELECT SUM(ACTEXP.AMOUNT) AS TOTAL,[GROUP].NAME AS CATNAME "
				+ " FROM ACTEXP LEFT OUTER JOIN [GROUP] ON ACTEXP.[GROUP]=[GROUP].ID "
				+ " WHERE  ACTEXP.EMPLOYEE=" + SqlLiteral(UID)
				+ " AND ACTEXP.DATE>='" + dtStart.ToString("yyyyMMdd") 
				+ "'  AND ACTEXP.DATE<='" + dtStop.ToString("yyyyMMdd") 
				+ "'  GROUP BY [GROUP].NAME"
				;
			//querystring for unsaved exp
			strUnsaved = "SELECT SUM(TEMPACTEXP.AMOUNT) AS TOTAL,[GROUP].NAME AS CATNAME "
				+ " FROM TEMPACTEXP LEFT OUTER JOIN [GROUP] ON TEMPACTEXP.[GROUP]=[GROUP].ID "
				+ " WHERE  TEMPACTEXP.EMPLOYEE=" + SqlLiteral(UID)
				+ " AND TEMPACTEXP.DATE>='" +  dtStart.ToString("yyyyMMdd") 
				+ "'  AND TEMPACTEXP.DATE<='" + dtStop.ToString("yyyyMMdd") 
				+ "'  GROUP BY [GROUP].NAME"
				;
			// build  querystring for unantion of tmp and actual exp
			strSelect = " SELECT SUM(TOTAL) AS TOTAL , CATNAME "
				+ " FROM ( " 
				+ strSaved 
				+ " UNION ALL  " 
				+ strUnsaved 
				+ " ) DERIVEDTBL GROUP BY CATNAME ORDER BY CATNAME "
				;

			DataTable dtCategory = new DataTable();
			dtCategory.Columns.Add("CATNAME", System.Type.GetType("System.String")) ;
			dtCategory.Columns.Add("TOTAL", System.Type.GetType("System.Double")) ;
			SqlDataReader r = null;
			try
			{
				r = TWDatabase.ReadDataToReader(strSelect);
				while (r.Read())
				{
					strCatname = r["CATNAME"].ToString();
					// A NULL category arrives as "" through ToString, and so does a category whose
					// name is empty. Both are added to the one total appended after the named
					// rows.
					if (strCatname == "")
					{
						dblUnknown += (double) r["TOTAL"];
					}
					else 
					{
						DataRow drNew = dtCategory.NewRow();
						drNew["TOTAL"] = (double) r["TOTAL"];
						drNew["CATNAME"] = strCatname;
						dtCategory.Rows.Add (drNew);
					}
				}
				r.Close();
				if (dblUnknown > 0)
				{
					DataRow drTemp = dtCategory.NewRow();
					drTemp["TOTAL"] = dblUnknown;
					drTemp["CATNAME"] = "[None] or Unknown Category";
					dtCategory.Rows.Add (drTemp);
				}
				return dtCategory;
			}
			catch (System.Exception )
			{
				return null;
			}
			finally
			{
				if (r != null) r.Close();
			}
		}

		
	}
}
