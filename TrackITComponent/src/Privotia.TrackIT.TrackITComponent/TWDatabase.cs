//*******************************************************************
// TW2.0
// TWDatabase.cs
//
// CONTENTS :   This file defines a serverside single object that is used
//              to handle all database activity for the Web Software.  All databse
//              access must go through the functions defined below.  If expanding on
//              the web software, you will be required to call functions in the DLL to
//              gain access to the database.
//*******************************************************************

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace Privotia.TrackIT.TrackITComponent
{
	/// <summary>
	/// Server-side component through which the web software reaches its databases; all members used
	/// by callers are static.
	/// </summary>
	public class TWDatabase : System.ComponentModel.Component
	{
		private System.ComponentModel.Container components = null;
	
		#region Intialize the definition/struture of this object

		public TWDatabase(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public TWDatabase()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion


		#region Database Helpers
		/// <summary>
		/// While set, ReadDataToObject and ExecuteSQL run on its connection inside it
		/// </summary>
		[ThreadStatic] public static SqlTransaction m_Transaction;

		/// <summary>
		/// Executes the SELECT SQL string to the database to return a data reader of the result.
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public static SqlDataReader ReadDataToReader(string strSQL)
		{
			return ReadDataToReader(strSQL, new SqlParameter[0]);
		}

		/// <summary>
		/// Executes the SELECT SQL string with the given parameters to return a data reader of the result.
		/// </summary>
		/// <param name="strSQL"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public static SqlDataReader ReadDataToReader(string strSQL, params SqlParameter[] parameters)
		{
			SqlConnection DB = OpenDatabase();
			SqlCommand Cmd;
			// OpenDatabase yields null when the cookie or database.xml cannot be read, and this
			// method then returns null too.
			if (DB == null)
			{
				return null;
			}
			Cmd = DB.CreateCommand();
			DB.Open();
			Cmd.CommandText = strSQL;
			AddParameters(Cmd, parameters);
			// The caller owns the returned reader; the connection stays open until the reader is
			// closed, which closes it as well. This call never joins m_Transaction.
			return Cmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Executes the SELECT SQL string to the database to return a data set of the result.
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public static DataSet ReadDataToDataSet(string strSQL)
		{
			SqlConnection DB = OpenDatabase();
			SqlCommand Cmd;
			SqlDataAdapter Adpt;
			DataSet DS;
			try
			{

				if (DB == null)
				{
					return null;
				}
				Cmd = DB.CreateCommand();
				Cmd.CommandText = strSQL;
				Adpt = new SqlDataAdapter();
				Adpt.SelectCommand = Cmd;
				DB.Open();
				DS = new DataSet();
				Adpt.Fill(DS);
			}
			finally
			{
				if (DB != null) DB.Close();
			}
			return DS;
		}

		/// <summary>
		/// Executes the SELECT SQL string to the database to return the first table of the result.
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public static DataTable ReadDataToTable(string strSQL)
		{
			SqlConnection DB = OpenDatabase();
			SqlCommand Cmd;
			SqlDataAdapter Adpt;
			DataSet DS;
			try
			{

				Cmd = DB.CreateCommand();
				Cmd.CommandText = strSQL;
				// Sets the command timeout to 30 seconds
				Cmd.CommandTimeout = 30;
				Adpt = new SqlDataAdapter();
				Adpt.SelectCommand = Cmd;
				DB.Open();
				DS = new DataSet();
				Adpt.Fill(DS);
			}
			finally
			{
				DB.Close();
			}
			// Only the first result set is returned; a batch with no result set makes Tables[0]
			// throw after the connection is already closed.
			return DS.Tables[0];
		}

		/// <summary>
		/// Executes the SELECT SQL string to the database to return the single value of the result.
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public static object ReadDataToObject(string strSQL)
		{
			return ReadDataToObject(strSQL, new SqlParameter[0]);
		}

		/// <summary>
		/// Executes the SELECT SQL string with the given parameters to return the single value of the result.
		/// </summary>
		/// <param name="strSQL"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public static object ReadDataToObject(string strSQL, params SqlParameter[] parameters)
		{

			// With a transaction set on this thread, the command runs on that transaction's
			// connection and joins it; otherwise a connection is opened and closed here.
			SqlConnection DB = (m_Transaction != null) ? m_Transaction.Connection : OpenDatabase();
			SqlCommand Cmd;
			object Obj = null;
			try
			{
				Cmd = DB.CreateCommand();
				if (m_Transaction == null) DB.Open();
				Cmd.Transaction = m_Transaction;
				Cmd.CommandText = strSQL;
				AddParameters(Cmd, parameters);
				Obj = Cmd.ExecuteScalar();
				// Callers test only for null: it covers no row, a NULL value and, through the
				// empty catch, any failure.
				if (Obj == System.DBNull.Value)	Obj=null;
			}
			catch (Exception)
			{
				
			}
			finally
			{
				// Inside a transaction the connection belongs to the transaction's owner, who
				// closes it.
				if (DB != null && m_Transaction == null) DB.Close();
			}
			return Obj;
		}

		/// <summary>
		/// Executes the SQL string to the database to perform initial or update information to the database
		/// Returns the result of an ExecuteNonQuery() operation returns an int
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public static int ExecuteSQL(string strSQL)
		{
			return ExecuteSQL(strSQL, new SqlParameter[0]);
		}

		/// <summary>
		/// Executes the SQL string with the given parameters to perform initial or update information to the database
		/// Returns the result of an ExecuteNonQuery() operation returns an int
		/// </summary>
		/// <param name="strSQL"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public static int ExecuteSQL(string strSQL, params SqlParameter[] parameters)
		{
			SqlConnection DB = (m_Transaction != null) ? m_Transaction.Connection : OpenDatabase();
			SqlCommand Cmd;
			int iNumRecords=1;
			try
			{
				Cmd = DB.CreateCommand();
				if (m_Transaction == null) DB.Open();
				Cmd.Transaction = m_Transaction;
				Cmd.CommandText = strSQL;
				AddParameters(Cmd, parameters);
				iNumRecords = Cmd.ExecuteNonQuery();
			}
			finally
			{
				// Same ownership rule as ReadDataToObject; unlike it, failures propagate to the
				// caller.
				if (m_Transaction == null) DB.Close();
			}
			return iNumRecords;
		}

		/// <summary>
		/// Adds the given parameters to the command
		/// </summary>
		/// <param name="Cmd"></param>
		/// <param name="parameters"></param>
		private static void AddParameters(SqlCommand Cmd, SqlParameter[] parameters)
		{
			if (parameters == null) return;
			foreach (SqlParameter Param in parameters) Cmd.Parameters.Add(Param);
		}

		/// <summary>
		/// Sanitizes a string for database cleanliness
		/// </summary>
		/// <param name="sValue"></param>
		/// <returns></returns>
		public static string FixDBString(string sValue) 
		{ 
			string sQuote = "'"; 
			// Doubles each single quote so the value can sit inside a '...' literal, e.g. it's
			// becomes it''s. A null value throws.
			return  sValue.Replace(sQuote, sQuote + sQuote); 
		}

		/// <summary>
		/// Connection to the target database. Requires the DBINDEX cookie to be set
		/// </summary>
		/// <returns type="SqlConnection">The Database Connection, not yet opened</returns>
		public static SqlConnection OpenDatabase()
		{			
			HttpContext context;
			try
			{
				//fetch the database cookie to determine which database to use
				context = HttpContext.Current; 
				// DBINDEX picks the zero-based DATABASE element of database.xml. A missing cookie,
				// a non-numeric value or no current request throws here, and the method returns
				// null.
				int DBIndex = Convert.ToInt32(context.Request.Cookies["DBINDEX"].Value);
				string ConnectionString = GetConnectionString(DBIndex);
				return new SqlConnection(ConnectionString);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Retrive all the list of companies from the database.xml and store it in an ArrayList and return the company list
		/// </summary>
		/// <returns></returns>
		public static ArrayList GetAllDatabaseName()
		{
			try
			{
				ArrayList alReturn = new ArrayList();
				HttpContext context = HttpContext.Current;
				XmlDocument doc = new XmlDocument();
				doc.Load(context.Server.MapPath("database.xml"));
				XmlNodeList result = doc.DocumentElement.GetElementsByTagName("DATABASE");
				// Names come in document order, so a name's position in this list is its DBINDEX.
				for (int iCounter=0; iCounter < result.Count; iCounter++)	alReturn.Add(result[iCounter].InnerText);
				return alReturn;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns a standard SQL string that is generated by reading the dabase.xml file at the server
		/// </summary>
		/// <returns type="string">A vlaid connctionstring</returns>
		public static string GetConnectionString(int iDBIndex)
		{
			string ConnectionString = "";
			try
			{
				HttpContext context = HttpContext.Current; 
				XmlDocument doc = new XmlDocument();
				doc.Load(context.Server.MapPath("database.xml"));

				// Only the first SERVER element is read; every catalog shares that server.
				XmlNode xmlSetting = doc.DocumentElement.GetElementsByTagName("SERVER")[0];
				ConnectionString = "Data Source =" + xmlSetting.InnerText;

				// An index past the list makes the indexer return null; the next line then throws
				// and the method returns null. A missing userid or password attribute ends the
				// same way.
				xmlSetting = doc.DocumentElement.GetElementsByTagName("DATABASE")[iDBIndex];
				ConnectionString = ConnectionString + " ; Initial Catalog =" + xmlSetting.InnerText;
				ConnectionString = ConnectionString + " ; user id =" + xmlSetting.Attributes["userid"].Value;
				ConnectionString = ConnectionString + " ; password =" + xmlSetting.Attributes["password"].Value;
			}
			catch (Exception)
			{
				return null;
			}
			return ConnectionString;
		}

		public static int GetNextID(string TABLE)
		{
			string strSQL;
			// NEXTID holds one column per table name. The name is upper-cased and any ] doubled so
			// it stays one bracketed identifier, e.g. trans becomes [TRANS].
			strSQL = "SELECT [" + TABLE.ToUpper().Replace("]", "]]") + "] FROM NEXTID";
			try
			{
				// Returns the stored value and stores it plus one: 41 is returned and NEXTID
				// becomes 42. Both statements join m_Transaction when one is set. A NULL column or
				// any failure returns 0.
				int iNewId = (int) ReadDataToObject(strSQL);
				strSQL = " UPDATE NEXTID SET[" + TABLE.ToUpper().Replace("]", "]]") + "] =" + Convert.ToString(iNewId+1);
				ExecuteSQL(strSQL);
				return iNewId;

			}
			catch( Exception)
			{
				return 0 ;
			}

		}
		#endregion

	}
}
