/*
 * Holds a flat set of string settings as a value type with public fields and no behaviour of its
 * own; every field starts out null until assigned.
 */
namespace Privotia.TrackIT
{
	/// <summary>
	/// Assigning or passing a PREFS value copies all of its fields, so a change made through a copy
	/// does not reach the original.
	/// </summary>
	public struct PREFS 
	{
		/// <summary>
		/// No field is checked or defaulted here, so any string, including null or empty, can be
		/// stored.
		/// </summary>
		public string	TRACKBY;
		public string	NEWPROJECT;
		public string	SHORTNAME;
		public string	ASSIGN;
		public string	PATH;
		public string	GLOBAL;
		public string	APPROVE;
		public string	IMPEXP;

		public string	TELNUM;
		public string	ITEEMP;
		public string	ITEEMPS;
		public string	ITETEA;
		public string	ITETEAS;
		public string	ITETAS;
		public string	ITETASS;
		public string	ITEPRO;
		public string	ITEPROS;
		public string	ITECLI;
		public string	ITECLIS;
		public string	ITEREC;
		public string	ITERECS;
		public string	ITEEXP;
		public string	ITEEXPS;
		public string	ITEREG;
		public string	ITEREGS;
		public string	ITERAT;
		public string	ITERATS;
		public string	ITEVAT;
		public string	ITEVATCOL1;
		public string	ITEVATCOL2;
		public string	STAEST;
		public string	STAQUO;
		public string	STAACT;
		public string	STAREJ;
		public string	STATER;
		public string	STAFIN;
		public string	BBYFIX;
		public string	BBYACT;
		public string	BBYEST;
		public string	APPSEC;
		public string	ONLIP;
		public string	ONLDIR;
		public string	ONLCOM;
		public string	ONLPAS;
		public string	APPEXP;

	}


}
