using System;

namespace Privotia.TrackIT.TrackITComponent
{
	public class CommonFunction
	{

		public CommonFunction()
		{
			
		}

		/// <summary>
		/// Upper-cases the first character and lower-cases the rest using the current culture, so
		/// "mARY" gives "Mary".
		/// </summary>
		public static string ProperCase(string strIn)
		{
			if (strIn == null || strIn.Length == 0)
			{
				return "";
			}
			return strIn.Substring(0,1).ToUpper() + strIn.Substring(1,strIn.Length - 1).ToLower();
		}

		/// <summary>
		/// Converts between decimal hours and h:mm. With bInsertColon, "1.5" gives "1:30": the
		/// fraction is padded to two digits ("50") and scaled by 0.6. Without it, "1:20" gives
		/// "1.33" (20*100/60, integer division). Input with no separator first gets ".0" or ":0",
		/// so "2" gives "2:00".
		/// </summary>
		public static string DecToTime(string dec, bool bInsertColon)
		{
			string tmp = dec;
			if(bInsertColon)
			{
				if (tmp.IndexOf(".") == -1)
					tmp += ".0";
			}
			else
			{
				if (tmp.IndexOf(":") == -1)
					tmp += ":0";
			}
			if(!bInsertColon)
			{
				tmp =	tmp.Split(":".ToCharArray())[0] + "." + (Convert.ToInt32(tmp.Split(":".ToCharArray())[1])*100/60).ToString().PadLeft(2,'0');
			}
			else
			{
				tmp = tmp.Split(".".ToCharArray())[0] + ":" + Math.Round(Convert.ToInt32(tmp.Split(".".ToCharArray())[1].PadRight(2,'0')) * 0.6).ToString().PadLeft(2,'0');
			}
			return tmp; 
		}

		
		// removes or inserts the ":" depending on bInsertColon
		public static string InsertColon(string src, bool bInsertColon)
		{
			// src needs a colon when removing and at least two characters when inserting. "9:5"
			// becomes "0905", and "0905" becomes "09:05".
			if(!bInsertColon)
			{
				return (src.Split(":".ToCharArray())[0]).PadLeft(2,'0') + (src.Split(":".ToCharArray())[1]).PadLeft(2,'0');
			}
			else
			{
				return src.Insert(2, ":");
			}
		}
	
	

		//formats a string from the format of UI --> DB (time)
		//NOTE: if you input something such as "d", this returns a string of length 0, so DO NOT USE DIRECTLY
		//TO INSERT FORM INPUT VALUES INTO A DB!!! Always check to see if return value is "" first before using
		public static string ChangeTimeFormat(string strInput)
		{
			try
			{
				// Output is the current culture's short time, so "14:30" may come back as "2:30
				// PM".
				DateTime dtTime = DateTime.ParseExact(strInput, "HH:mm", System.Threading.Thread.CurrentThread.CurrentCulture);
				return dtTime.ToShortTimeString();
			}
			catch(Exception)
			{
				return "";
			}
		}

		// returns the value as a whole number for a SQL statement, or NULL if it is not one
		internal static string SqlInteger(string value)
		{
			// Accepts an optional leading minus followed by digits only. " 42 " gives "42", while
			// "-", "4.2" or "12a" give NULL. There is no range check, so more digits than an int
			// holds pass through unchanged.
			if (value == null) return "NULL";
			string sTrimmed = value.Trim();
			if (sTrimmed.Length == 0) return "NULL";
			for (int i = 0; i < sTrimmed.Length; i++)
			{
				char c = sTrimmed[i];
				if (i == 0 && c == '-' && sTrimmed.Length > 1) continue;
				if (c < '0' || c > '9') return "NULL";
			}
			return sTrimmed;
		}

		// escapes the value for use inside quotes in a SQL statement
		internal static string SqlText(string value)
		{
			// Null becomes an empty string and quotes are doubled, so "O'Neil" gives "O''Neil".
			if (value == null) return "";
			return value.Replace("'", "''");
		}
	
	}
}
