/*
 * Shifts each character of the trimmed input by a repeating key of offsets 1 to 5. Encrypt adds
 * the offset for each position and Decrypt subtracts the same one, so Decrypt(Encrypt(s)) gives
 * back the trimmed s. The key is one static array set once by the static constructor and shared by
 * both methods. A null input throws at Trim.
 */
using System;

namespace Privotia.TrackIT.TrackITComponent
{
	public class Encryption
	{
		static int[] m_iaEncryptionArray;
		
		static Encryption()
		{	
			m_iaEncryptionArray = new int[5];
			m_iaEncryptionArray[0] = 1;
			m_iaEncryptionArray[1] = 2;
			m_iaEncryptionArray[2] = 3;
			m_iaEncryptionArray[3] = 4;
			m_iaEncryptionArray[4] = 5;
		}

		public static string Encrypt(string str)
		{
			string sInput = str.Trim();
			string sReturnValue="";
			int iKeyIndex = 0;

			foreach (char cVar in sInput)
			{
				// The key index wraps after five characters. For example, "abcdef" becomes
				// "bdfhjg" (a+1, b+2, c+3, d+4, e+5, then f+1).
				sReturnValue = sReturnValue + (char)(cVar + m_iaEncryptionArray[iKeyIndex]);
				iKeyIndex++;
				if(iKeyIndex == m_iaEncryptionArray.Length) iKeyIndex = 0;
			}

			if(sReturnValue != null) return sReturnValue;
			return sInput;
		}

		public static string Decrypt(string str)
		{
			string sReturnValue = "";
			string sTempString = str.Trim();
			int iKeyIndex = 0;

			foreach(char cVar in sTempString)
			{
				sReturnValue = sReturnValue + (char)(cVar - m_iaEncryptionArray[iKeyIndex]);
				iKeyIndex++;
				if(iKeyIndex == m_iaEncryptionArray.Length) iKeyIndex = 0;
			}


			if(sReturnValue != null) return sReturnValue;
			return sTempString;
		}
	}
}
