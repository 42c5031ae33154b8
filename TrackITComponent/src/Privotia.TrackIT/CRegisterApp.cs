using System;
using System.Data;
using System.Data.SqlClient;

namespace Privotia.TrackIT
{
	public class CRegisterApp
	{
		protected int m_iUserCount;

		protected string m_RegisterKey;
		protected string m_ConfirmationKey;
		protected string m_CompanyName;

		private static System.Security.Cryptography.RNGCryptoServiceProvider m_RandomGenerator = new System.Security.Cryptography.RNGCryptoServiceProvider();

        public CRegisterApp()
		{
			m_iUserCount = -1;
		}

		public bool VerifyRegistration(SqlConnection Conn)
		{
			string MyReg = "";
			string MyConf = "";
			string MyWord = "";
			double MyDouble = 0;
			bool isDemo = false;
			SqlCommand cmdTemp = new SqlCommand("SELECT * FROM DBSETUP", Conn);
			// CloseConnection means closing this reader also closes Conn, which is why
			// InitializeDemo reopens it before writing.
			SqlDataReader drTemp = cmdTemp.ExecuteReader(CommandBehavior.CloseConnection);
			while(drTemp.Read())
			{
				MyReg = Convert.ToString(drTemp["COL2"]);
				MyConf = Convert.ToString(drTemp["COL5"]);   
				MyWord = Convert.ToString(drTemp["COL3"]);
				// The direct cast throws if COL4 is DBNull or not a float column. With several
				// rows, only the last row's values are kept.
				MyDouble = (double)drTemp["COL4"];        
			}
			drTemp.Close();
			m_RegisterKey = MyReg;
			m_ConfirmationKey = MyConf;
			// Demo mode is flagged only when both COL3 and COL4 hold exactly these stored values.
			if((MyWord == "LAMWUOQJLSNE") && (MyDouble == 16489.5645))isDemo = true; 

			//verify registration numbers
			//Character postion 6, 16, 23, and 38 of the registration numbers must
			//match.  They are reserved for random string character placement by the
			//registration server.
			if(!((m_RegisterKey[5] == m_ConfirmationKey[6]) &&
				(m_RegisterKey[6] == m_ConfirmationKey[15]) &&
				(m_RegisterKey[7] == m_ConfirmationKey[22]) &&
				(m_RegisterKey[8] == m_ConfirmationKey[37])))
			{
				//Registration keys do not match
				if (isDemo) InitializeDemo(Conn);
				// Returns false even after demo data is initialized.
				return false;
			}

			//parse the key to verify it was generated on the server
			if(CheckUsersKey() == 0)
			{
				if (isDemo) InitializeDemo(Conn); 
				return false; //Users key is not in order
			}

			return true;
		}

		public bool RegisterSoftware(string sCompanyName, string sRegistrationKey, SqlConnection Conn)
		{
			return true;
		}

		public void InitializeDemo(SqlConnection Conn)
		{
			string sSaveString = "";
			string sBaseString = "";
			double iBase25Double;

			//insert a start date
			DateTime dtmToday = DateTime.Today;
			sBaseString += CRegisterApp.IntToBase25(dtmToday.Month);
			sBaseString += CRegisterApp.IntToBase25(dtmToday.Day);
			sBaseString += CRegisterApp.IntToBase25(dtmToday.Year);

			// Stores today's OA date times four, for example 45000 becomes 180000. GetDemoDaysLeft
			// divides by four and compares it with the decoded start date.
			iBase25Double = System.DateTime.FromOADate(dtmToday.ToOADate() * 4).ToOADate();

			sSaveString = "UPDATE DBSETUP SET COL3='";
			sSaveString += sBaseString;
			sSaveString += "',COL4=";
			sSaveString += Convert.ToString(iBase25Double);

			if(Conn.State == ConnectionState.Closed) Conn.Open();
			SqlCommand oSaveReg = Conn.CreateCommand();
            oSaveReg.CommandText = sSaveString;

			oSaveReg.ExecuteNonQuery();
		}

		public int GetUserCount()
		{
			return m_iUserCount;
		}

		public static int Base25ToInt(string sNumber)
		{
			int iInteger = 0;
			int ThreeIntoInt = 0;

            // each character holds 4 bits, the first character is the highest
            ThreeIntoInt = ((int) sNumber[0] - 65);
            // Each character is 'A' plus a 4-bit value, so "AABC" gives (1<<4)|2 = 18. Characters
            // past 'P' give values above 15 that spill into the neighbouring nibble.
            iInteger = ThreeIntoInt << 12;

            ThreeIntoInt = ((int) sNumber[1] - 65);
            iInteger = iInteger | (ThreeIntoInt << 8);
            
            ThreeIntoInt = ((int) sNumber[2] - 65);
            iInteger = iInteger | (ThreeIntoInt << 4);
            // take the last number 
            ThreeIntoInt = ((int) sNumber[3] - 65);
            iInteger = iInteger | ThreeIntoInt;
			
            return iInteger;
		}

		public static string IntToBase25(int iInteger)
		{
			char[] cBase25 = {' ',' ',' ',' '};
			
            string sNumber="AAAA";

            //get first number
            cBase25[0] = Convert.ToChar((iInteger & 0xF000) >> 12);
            //get second number
            cBase25[1] = Convert.ToChar((iInteger & 0xF00) >> 8);
            //get third number
            cBase25[2] = Convert.ToChar((iInteger & 0xF0) >> 4);
            //get fourth number
            cBase25[3] = Convert.ToChar((iInteger & 0xF));
			

            sNumber = Convert.ToString(Convert.ToChar(65 + cBase25[0]));
            sNumber += Convert.ToString(Convert.ToChar(65 + cBase25[1]));
            sNumber += Convert.ToString(Convert.ToChar(65 + cBase25[2]));
            sNumber += Convert.ToString(Convert.ToChar(65 + cBase25[3]));

            return sNumber;
		}

		private void UnEncryptBase26(ref string sBase26, int[] iArray)
		{
			//this function decrypts an array of base25 conversion characters 
			//required for some sections of the registration key
			
			//example:
			//iArray is { 4, 1, 3,  5}, there's a corresponding number in the registration key
			//to indicate whether the value must be subtracted or added to the base25 number
			//to get the real base 25 number.  See DetermineSign.
			int i;
            for (i = 0; i < (4); i++)
			{
				char cTempChar;

				cTempChar = sBase26[i];
				// Replaces character i in place, so sBase26 needs at least four characters.
				sBase26 = sBase26.Remove(i, 1);
				sBase26 = sBase26.Insert(i, Convert.ToString(Convert.ToChar(cTempChar - DetermineSign(iArray[i], cTempChar))));                

			}
		}

		private int CheckCompanyKey()
		{
			return 0;
		}

		private int ParseCompanyName(string sEncodedName, int iCompanyNameLength)
		{
			return 0;
		}

		private int DetermineSign(int iAddNumber, char cCharValue)
		{
			// If subtracting would drop below 'A', the offset is negated so it is added instead.
			if((cCharValue - iAddNumber) < 65) iAddNumber = -iAddNumber;
			return iAddNumber;
		}

		private int DetermineSign(int iAddNumber, char cCharValue, char cCorrectChar)
		{
			if((cCharValue - iAddNumber) < 65) iAddNumber = -iAddNumber;
			if((cCharValue - iAddNumber) != cCorrectChar) iAddNumber = -iAddNumber;
			return iAddNumber;
		}

		private int CheckUsersKey()
		{

			// Throws unless the register key has at least 25 characters.
			string sEncodedName = this.m_RegisterKey.Substring(13,12);
			string sBase25 = "";
			string sTemp = "";
			int[] iArray = {6, 15, 3, 4};
			int[] iCheckUsers = {3, 9, 7,4 };
		
			//calculations:
			//(Number of Users * 3)
			sTemp = m_RegisterKey.Substring(5,2);
			sTemp += m_RegisterKey.Substring(9,2);
			//find the beginning of the Base25 Number in the right order

			UnEncryptBase26(ref sTemp , iArray);

			// Only the first four characters of this tail are decoded and compared.
			sBase25 = m_RegisterKey.Substring(14);
			UnEncryptBase26(ref sBase25 , iCheckUsers);
				
			//find the number of users
			m_iUserCount = Base25ToInt(sTemp);
		
			// The check value is three times the user count, so a 10-user key must decode to 30.
			int iValue = (m_iUserCount * 3);
		    //calculate the key
				
			if(Base25ToInt(sBase25) == iValue)
				return 1;
			return 0;
		}

		private bool WriteRegisteredKey(SqlConnection Conn)
		{
			string sSaveString;
            int i;
			int iStringLength = 50;
			string sConfirmationKey = "";
			for(i = 0; i < iStringLength; i++)
			{
				// Confirmation positions 6, 15, 22 and 37 copy register characters 5 to 8,
				// matching the check in VerifyRegistration. The other 46 characters are random.
				if(i == 6) sConfirmationKey += m_RegisterKey[5];
				else if(i == 15) sConfirmationKey += m_RegisterKey[6];
				else if(i == 22) sConfirmationKey += m_RegisterKey[7];
				else if(i == 37) sConfirmationKey += m_RegisterKey[8];
				else sConfirmationKey += GetRandChar();
			}
			sSaveString = "UPDATE DBSETUP SET COL2='";
			sSaveString += TrackITComponent.CommonFunction.SqlText(m_RegisterKey);
			sSaveString += "',COL5='";
			sSaveString += TrackITComponent.CommonFunction.SqlText(sConfirmationKey);
			sSaveString += "'";

			SqlCommand oSaveReg = Conn.CreateCommand();
			oSaveReg.CommandText = sSaveString;
			oSaveReg.ExecuteNonQuery();

			return true;
		}

		private char GetRandChar()
		{
            byte[] bRandom = new byte[1];
            m_RandomGenerator.GetBytes(bRandom);
			// A rand char ascii code is between 65 and 90.
			return Convert.ToChar( (bRandom[0] % (Convert.ToByte('Z') + 1 - Convert.ToByte('A'))) + Convert.ToInt32('A'));
		}

		private int GetDemoDaysLeft(SqlConnection Conn)
		{
			//returns how many days are left

			//get the registration array, decrypt using an approved method
			string sBaseString = "";
			double dDouble = 0;
			DateTime dtStart;
			DateTime dtEnd;
			DateTime dtNow = DateTime.Now;
			if(Conn.State == ConnectionState.Closed) Conn.Open();
			SqlCommand oOpenReg = Conn.CreateCommand();
			oOpenReg.CommandText = "SELECT COL3,COL4 FROM DBSETUP";
			SqlDataReader drOpenReg = oOpenReg.ExecuteReader(CommandBehavior.CloseConnection);
			while(drOpenReg.Read())
			{
				sBaseString = Convert.ToString(drOpenReg["COL3"]);
				dDouble = (double)drOpenReg["COL4"];
			}
			drOpenReg.Close();
			//get the start date, get final date
			int iMonth;
			int iDay;
			int iYear;
			iMonth = Base25ToInt(sBaseString.Substring(0,4));
			iDay = Base25ToInt(sBaseString.Substring(4,4));
			iYear = Base25ToInt(sBaseString.Substring(8,4));
			dtStart = new System.DateTime(iYear, iMonth, iDay);
			//Check to see if there has been tampering  (not fool proof, but should work for 99% of people
			if(dtStart.ToOADate() != (dDouble / 4)) return 0;
			// The demo lasts 30 days from the start date.
			dtEnd = System.DateTime.FromOADate(dtStart.ToOADate() + 30);

			//get days left
			System.TimeSpan diffAppTime;
			diffAppTime = dtEnd - dtNow;//Get Time Left for Demo

			//check to see if days are negative
			if((dtStart > dtNow)||(dtNow > dtEnd))return 0;

			// Days truncates, so 29.6 days remaining returns 29.
			return diffAppTime.Days;
		}

    }
}
