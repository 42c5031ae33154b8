namespace Privotia.TrackIT
{
	/// <summary>
	/// This structure holds the preferences used to control the timeshet entry functionality.
	/// These settings are stored in the EMPPREFS table on a per-employee basis.
	/// </summary>
	public struct EMPPREFS
	{
		/// <summary>
		/// Being a struct, assignment copies every field, and a default instance has null strings,
		/// zero numbers and DateTime.MinValue dates.
		/// </summary>
		public int EMPLOYEE;						//Unique ID of employee
		public System.DateTime TDFROM;				//From Date
		public int TDDAYS;
		public int TDOFFSET;						//Number of days to offset the desired from dates
		public string TDINC;						//Whether to perform an auto-fill of dates when desired from dates
													//are changed
		public System.DateTime EDFROM;				//Same as above but for the expense entry stuff
		public int EDDAYS;
		public int EDOFFSET;
		public string EDINC;
		public System.DateTime RDFROM;				//Same as above but for the RDS entry stuff.
		public int RDDAYS;							
		public int RDOFFSET;
		public string RDINC;
		public System.DateTime TSDFROM;						//Same as above but for the Tasheet entry.
		public int TSDDAYS;							
		public int TSDOFFSET;
		public string TSDINC;
		/// <summary>
		/// The ESD group has no comment of its own but follows the same From, Days, Offset and Inc
		/// pattern as the groups above.
		/// </summary>
		public System.DateTime ESDFROM;
		public int ESDDAYS;							
		public int ESDOFFSET;
		public string ESDINC;
		public string	DAYSTART;					//Number of hours into the day your day starts
		public double	ADVMIN;						//Minimum TimeDesign value
		public double	ADVMAX;						//Maximum TimeDesign value
		public string	DEFVIEW;					//The name of the custom view the user uses by default (in the software)
		public string	DETTIM;						//Yes or No, whether to display the time dimension when displaying custom views
		/// <summary>
		/// The To dates sit apart from their From dates, and each pairs with the group of the same
		/// prefix, such as TDTO with TDFROM and EDTO with EDFROM.
		/// </summary>
		public System.DateTime TDTO;				//To Date
		public System.DateTime EDTO;				//Same as above but for the expense entry functionality
		public System.DateTime RDTO;
		public System.DateTime TSDTO;
		public System.DateTime ESDTO;

	}

}
