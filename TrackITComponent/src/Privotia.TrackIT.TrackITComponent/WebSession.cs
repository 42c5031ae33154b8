//*******************************************************************
// TW2.0
// WebSession.cs
//
// CONTENTS :   This file defines an object that handles the actions of a web session
//              Track-it web uses a single outstanding session that requires users to
//              manage multiple instances.  Multiple session management will be required
//              in a future version.
//*******************************************************************


using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Xml;
namespace Privotia.TrackIT.TrackITComponent
{
	/// <summary>
	/// Registering with a container lets the container dispose this component. All session and
	/// login work is done by the static members, so no instance is needed to call them.
	/// </summary>
	public class WebSession : System.ComponentModel.Component
	{
		private System.ComponentModel.Container components = null;
		# region Constructors
		//*******************************************************************
		// WebSession::WebSession
		//
		// DESCRIPTION: Constructors of the WebSession object
		//			
		//
		// INPUT:   container : reference to the container that will own this object
		//
		// RETURNS: new WebSession object
		//*******************************************************************
		public WebSession(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public WebSession()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region session management 
		//*******************************************************************
		// WebSession::CreateParameter
		//
		// DESCRIPTION: Builds a text SQL parameter for the given value
		//
		// INPUT:   strName  : the parameter name
		//			strValue : the parameter value
		//
		// RETURNS: SqlParameter
		//*******************************************************************
		private static SqlParameter CreateParameter(string strName, string strValue)
		{
			SqlParameter Param = new SqlParameter(strName, SqlDbType.VarChar);
			// A null value becomes DBNull.Value. ADO.NET treats a parameter whose Value is null as
			// not supplied and the command fails, so a null argument is sent as SQL NULL instead.
			Param.Value = (object)strValue ?? DBNull.Value;
			return Param;
		}

		//*******************************************************************
		// WebSession::GetExpiry
		//
		// DESCRIPTION: Verifies the user's session is active, using the
		//				EXPIRY timeout (in seconds) from database.xml.
		// INPUT:   strGUID   : the globally unique ID of the session to check
		//
		// RETURNS: true if session is active, false otherwise
		//*******************************************************************
		public static bool GetExpiry(string strGUID) 
		{ 
			string strSQL;
			DateTime dateLastAccessed;
			TWDatabase.OpenDatabase();
			strSQL = "SELECT LASACC FROM SESSION WHERE ID = @GUID"; 
			dateLastAccessed = (DateTime)TWDatabase.ReadDataToObject(strSQL, CreateParameter("@GUID", strGUID));
			
			HttpContext context = HttpContext.Current;
			XmlDocument doc = new XmlDocument();
			doc.Load( context.Server.MapPath("database.xml"));
			XmlNodeList result = doc.DocumentElement.GetElementsByTagName("EXPIRY");
			// EXPIRY is a whole number of seconds, so a value of 1800 gives a 30 minute window.
			TimeSpan dateExpiry = new System.TimeSpan(0,0,Convert.ToInt32(result[0].InnerText));

			// The test is strictly greater, so a session idle for exactly the EXPIRY time still
			// counts as active.
			if ( DateTime.Now - dateLastAccessed > dateExpiry ) return false;
			return true;
		}

		//*******************************************************************
		// WebSession::CreateSession
		//
		// DESCRIPTION: Creates a GUID session id, and session entry in the
		//				SESSION database table.
		//
		// INPUT:   strUID   : the user's internal ID
		//
		// RETURNS: Guid  - the globally unique ID of the newly created session
		//*******************************************************************
		public static Guid CreateSession(string strUID)
		{	
			Guid guid = new Guid();
			guid = Guid.NewGuid();
			string strSQL;
			strSQL = "INSERT INTO SESSION (ID , EMPLOYEE,LASACC) VALUES ('" + guid.ToString()
					+ "' , @UID , '" + DateTime.Now.ToString() + "')";
			TWDatabase.OpenDatabase();
			TWDatabase.ExecuteSQL(strSQL, CreateParameter("@UID", strUID));
			// Runs after the insert. The new row's LASACC is today, so the purge never removes the
			// session that was just created.
			DeleteAllExpiredSession();
			return guid;
		}

		//*******************************************************************
		// WebSession::CheckSession
		//
		// DESCRIPTION: Examines whether a GUID exists in the SESSION table so
		//				we can confirm the user has a valid session.
		//
		// INPUT:   strUID   : the user's internal ID
		//			strGUID  : the globally unique ID of the session to check
		//
		// RETURNS: true if session is active, false otherwise
		//*******************************************************************
		public static bool CheckSession(string strUID, string strGUID )
		{
			string strSQL;
			strSQL = "SELECT COUNT(*) FROM SESSION WHERE EMPLOYEE= @UID AND ID = @GUID ";
			TWDatabase.OpenDatabase();
			// Only a count of exactly one is valid. Zero rows, or duplicate rows for the same user
			// and id, both reject the session.
			if (TWDatabase.ReadDataToObject(strSQL, CreateParameter("@UID", strUID), CreateParameter("@GUID", strGUID)).ToString() != "1" ) return false;
			return true;
		}

		//*******************************************************************
		// WebSession::UpdateSessionLastAccess
		//
		// DESCRIPTION: Changes the time stamp of the session to the current 
		//				to keep the session active.
		//
		// INPUT:   strGUID  : the globally unique ID of the session to keep
		//
		// RETURNS: int  : the number of records affected by the SQL
		//*******************************************************************
		public static int UpdateSessionLastAccess(string strGUID)
		{
			string strSQL;
			strSQL = "UPDATE SESSION SET LASACC = '" + DateTime.Now.ToString() + "' WHERE ID = @GUID";
			TWDatabase.OpenDatabase();
			// A result of zero means no session has that id, so nothing was refreshed.
			return TWDatabase.ExecuteSQL(strSQL, CreateParameter("@GUID", strGUID));
		}

		//*******************************************************************
		// WebSession::DeleteSession
		//
		// DESCRIPTION: Removes the session entry in the SQL table
		//
		// INPUT:   strGUID  : the globally unique ID to remove
		//
		// RETURNS: None
		//*******************************************************************
		public static void DeleteSession(string strGUID)
		{
			TWDatabase.OpenDatabase();
			string strSQL = "DELETE FROM SESSION WHERE ID=@GUID";
			TWDatabase.ExecuteSQL(strSQL, CreateParameter("@GUID", strGUID));
		}
		#endregion

		#region User Authentication and Password Management
		//*******************************************************************
		// WebSession::ValidateUser
		//
		// DESCRIPTION: Executes a SQL string checking the uid and password fields for matching
		//				records.  These fields store encrypted data, the DAL function also returns
		//			    the user's internal id via reader.
		//
		// INPUT:   strUID : the login name (non-encrypted)
		//			strPWD : the login password (non-encrypted)
		//
		// RETURNS: int   : ID of the user validated.  An exception is thrown if
		//					the user could not be validated or is not licensed
		//*******************************************************************
		public static int ValidateUser(string strUID, string strPWD)
		{
			int iReturn = -1;
			string sLicense = "";
            SqlDataReader rd;
            SqlConnection db = TWDatabase.OpenDatabase();
			string strSQL;
			strSQL = "select id , software from EMPLOYEE where userid= @USERID and password= @PASSWORD";
			// Both values are encrypted before the lookup because the columns hold encrypted data.
			// Stored values must therefore come from the same Encrypt call to match.
			rd = TWDatabase.ReadDataToReader(strSQL, CreateParameter("@USERID", Encryption.Encrypt(strUID)), CreateParameter("@PASSWORD", Encryption.Encrypt(strPWD)));
            try
            {
                // The return value of Read is not checked. When no row matches, GetInt32 throws,
                // and the catch turns that into the invalid-credentials message.
                rd.Read();
                iReturn = rd.GetInt32(0);
                sLicense = rd.GetString(1);
            }
            catch (Exception)
            {
                // If we have an error, that it usually caused by the login
                // information being incorrect, so we will transform the error message into
                // something more meaningful .....
                throw new Exception ("The login credentials specified are invalid.  Please ensure company name, userid and password are correct.");
            }
            finally
            {
                // The reader and connection are closed before the licence check, so that exception
                // leaves nothing open.
                if (rd != null) rd.Close();
                if (db != null) db.Close();
            }
            // ... and Validate that the License is Corret ...
            if ((sLicense != "T") && (sLicense != "B"))
            {
                throw new Exception("You have not been licensed to use Track-IT web edition.  Please ensure that your Track-IT pro administrator has designated a Track-IT web edition license for you.");
            }
            // ... If we Reach this point, then we can return the iReturn. Note that
            // if we have any issues we throw an exception with a meaningful message.
            return iReturn;
		
		}

		//*******************************************************************
		// WebSession::GetPWDForUser
		//
		// DESCRIPTION: Retrieves the db raw password data for a specified user ID
		//
		// INPUT:   UID : the user's internal id
		//
		// RETURNS: string : the raw db password data
		//*******************************************************************
		public static string GetPWDForUser(string UID)
		{
			TWDatabase.OpenDatabase();
			string strSQL = "SELECT PASSWORD FROM EMPLOYEE WHERE [ID]=@UID";
			return TWDatabase.ReadDataToObject(strSQL, CreateParameter("@UID", UID)).ToString();
		}

		//*******************************************************************
		// WebSession::UpdatePassword
		//
		// DESCRIPTION: Executes a SQL update string on the employee table to change
		//				the password field for the specified employee
		//
		// INPUT:   UID : the user's internal id
		//			PWD : the new raw db data to change to password for the specified user
		//
		// RETURNS: None
		//*******************************************************************
		public static void UpdatePassword(string UID, string PWD)
		{
			// PWD is written unchanged, so callers must pass the value already in the stored form,
			// as returned by GetPWDForUser.
			string strSQL = "UPDATE EMPLOYEE SET PASSWORD=@PWD  WHERE [ID]=@UID";
            SqlConnection db = TWDatabase.OpenDatabase();
            TWDatabase.ExecuteSQL(strSQL, CreateParameter("@PWD", PWD), CreateParameter("@UID", UID));
            db.Close();
			
		}
		//*******************************************************************
		// WebSession::DeleteAllExpiredSession
		//
		// DESCRIPTION: Executes a SQL delete string on all sessions
		//              last accessed before today
		//              
		//*******************************************************************
        public static void DeleteAllExpiredSession()
        {
            // Removes sessions by calendar day, not by the EXPIRY timeout: a session last touched
            // at any time yesterday is deleted, and one touched a minute ago today is kept. The
            // yyyyMMdd literal is read by SQL Server the same way whatever its language or date
            // settings are.
            string strSQL = "DELETE SESSION WHERE LASACC <'" + DateTime.Today.ToString("yyyyMMdd") + "'";
            SqlConnection db = TWDatabase.OpenDatabase();
            TWDatabase.ExecuteSQL(strSQL);
            db.Close();
        }
        #endregion
		
	}
}
