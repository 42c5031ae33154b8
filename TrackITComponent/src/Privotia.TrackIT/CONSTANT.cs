/*
 * Gathers the shared codes of the TrackIT library: digit patterns for date and time text sent to
 * SQL, numeric result codes, session and cookie key names, one-letter status and type codes,
 * display labels paired with stored codes, packed colour values and name tables for days and
 * months. Nearly every member is a compile-time constant read through the type name. The DAYS and
 * MONTHS arrays are instance fields instead, so reading them needs a CONSTANT instance, and each
 * instance builds its own arrays. Letter and number codes are unique only inside their own group,
 * so a value must be compared against the group it came from.
 */
using System;
using StringList = System.Collections.ArrayList;
using System.Collections;

namespace Privotia.TrackIT {
    //------------------------------------------------------------------------------
    // Common static constants for multiple TrackIT scenarios
    //------------------------------------------------------------------------------
    public class CONSTANT {

        //------------------------------------------------------------
        // SQL - Date/Time
        //------------------------------------------------------------
        public const string SQLDateFormat                                   = "yyyyMMdd";
        /// <summary>
        /// HH is the 24-hour hour and mm the minutes, both zero-padded, so 9:05 pm becomes "2105";
        /// like the eight-digit date pattern above, this fixed-width digit text sorts in time order
        /// when compared as plain strings.
        /// </summary>
        public const string SQLTimeFormat								    = "HHmm";
		
		//------------------------------------------------------------
		//ErrorProvider - General
		//------------------------------------------------------------
        public const int ERROR_GENERAL                                      = -10000;

		//------------------------------------------------------------
		//Control ErrorProvider - Global Summary ( 1 = No Error, negative = Error)
		//------------------------------------------------------------
		public const int ERROR_NOERROR                                      = 1;
        /// <summary>
        /// Success is the positive 1 and every failure is negative, so a caller can test for a
        /// result below zero to catch any failure; the submit checks take -1 to -3.
        /// </summary>
        public const int ERROR_SUBMIT_DATEFORMAT                            = -1;
        public const int ERROR_SUBMIT_DATE_EXPENSE                          = -2;
        public const int ERROR_SUBMIT_DATE_TIME                             = -3;
        /// <summary>
        /// The bulk time codes reuse -1 to -3, already taken by the submit codes, so a result can
        /// only be read correctly alongside the operation that returned it.
        /// </summary>
        public const int ERROR_BULKTIME_DELETE_DATE_NOSEND                  = -1;
        public const int ERROR_BULKTIME_DELETE_FLAGGED                      = -2;
        public const int ERROR_BULKTIME_UPDATE                              = -3;
        /// <summary>
        /// -1 is taken a third time here, while -4, -5 and -6 each appear once among these codes
        /// and so mean the same thing wherever they turn up.
        /// </summary>
        public const int ERROR_TIMEENTRY_OVERLAPPED                         = -1;
        public const int ERROR_TIMESHEET_TOOMUCHTIME                        = -4;
        public const int ERROR_TIMEENTRY_FORMAT                             = -5;
        public const int ERROR_SUBMIT_NOTIMEENTRY                           = -6;
        
		//------------------------------------------------------------
		//Session Variable - Time view 
		//------------------------------------------------------------
		public const string TIMEVIEW_IS_EDITING                             = "TIMEVIEW_IS_EDITING";
		/// <summary>
		/// Only TIMEVIEW_IS_EDITING stores under text equal to its own name; the other time view
		/// keys use different text, so trace stored session data by searching for the string value,
		/// not the constant name.
		/// </summary>
		public const string TIMEVIEW_EDIT_ENTRY_GUID                        = "CurrentEntryID";
        public const string TIMEVIEW_START_TIME                             = "StartTime";
		public const string TIMEVIEW_LASTTIMESTOP                           = "LastStopTime";

        
        //------------------------------------------------------------
        // Cookie Names
        //------------------------------------------------------------        
		public const string COOKIE_NAME_USER_ID                             = "UserID";
		/// <summary>
		/// These names are what the browser sends back with each request, so renaming one leaves
		/// cookies already set under the old name unread by this code.
		/// </summary>
		public const string COOKIE_NAME_SESSION_ID                          = "TWSESSION";        
		public const string COOKIE_NAME_IS_TRACKING                         = "Tracking";
		
		//------------------------------------------------------------
		// Sheet Status
		//------------------------------------------------------------
		public const string SHEET_STATUS_UNDERREVIEW                        = "U";
		/// <summary>
		/// Sheet status is a single-letter string, and only these two letters have constants here.
		/// </summary>
		public const string SHEET_STATUS_REJECTED                           = "R";		        
        
		public const string DBINDEX                                         = "DBINDEX";       
        //------------------------------------------------------------
        // Logical Value
        //------------------------------------------------------------
		public const string LOGICAL_TRUE                                    = "T";
		/// <summary>
		/// Logical values are kept as one-letter text rather than bool, so turning one into a bool
		/// means comparing against these strings; any other text matches neither.
		/// </summary>
		public const string LOGICAL_FALSE                                   = "F";	      
      
		//------------------------------------------------------------
		// Custom Field
		//------------------------------------------------------------
		public const string CUSTOMFIELD_LINKTYPE_TIME                       = "M";		
		/// <summary>
		/// Time links use "M", not "T", so a letter does not always match its entity name; "E" for
		/// employee is also the expense-category group type below.
		/// </summary>
		public const string CUSTOMFIELD_LINKTYPE_EMPLOYEE                   = "E";		
		public const string CUSTOMFIELD_LINKTYPE_EXPENSE                    = "X";
        public const string CUSTOMFIELD_LINKTYPE_CLIENT                     = "C";
      

	      //------------------------------------------------------------
		// Group Types
		//------------------------------------------------------------
		public const string GROUPTYPE_TASKGROUP                             = "A";
		/// <summary>
		/// These letters overlap with other groups: "E" also marks an employee custom field and "T"
		/// also marks the timer default view, so a group type must only be checked against this
		/// set.
		/// </summary>
		public const string GROUPTYPE_EXPENSECATEGORY                       = "E";		
		public const string GROUPTYPE_PROJECTGROUP                          = "P";	
		public const string GROUPTYPE_TEAM                                  = "T";      

	 	//------------------------------------------------------------
		// Session State - Custom Fields
		//------------------------------------------------------------
		public const string SESSIONSTATE_CUSTOMFIELDS                       = "customfields";

		//------------------------------------------------------------
		// Time Accrual Rate Constants
		//------------------------------------------------------------
		public const string ACCRUE_REGULAR                                  = "Regular Time Only";
		/// <summary>
		/// The six labels pair by name with the six codes further down; ACCRUE_THEORETICAL shows as
		/// "None" and is stored as "N".
		/// </summary>
		public const string ACCRUE_OVERTIME                                 = "Overtime Only";
		public const string ACCRUE_BOTH                                     = "Both Regular Time and Overtime";
		public const string ACCRUE_FLEXOT                                   = "Flex Time Only";
		public const string ACCRUE_FLEXBOTH                                 = "Both Regular Time and Flex Time";
		public const string ACCRUE_THEORETICAL                              = "None";

		/// <summary>
		/// Codes are what gets stored; to show one, match it to the label with the same name minus
		/// _CODE, for example "G" is ACCRUE_FLEXBOTH_CODE and so shows ACCRUE_FLEXBOTH, "Both
		/// Regular Time and Flex Time".
		/// </summary>
		public const string ACCRUE_REGULAR_CODE                             = "R";
		public const string ACCRUE_OVERTIME_CODE                            = "O";
		public const string ACCRUE_BOTH_CODE                                = "B";
		public const string ACCRUE_FLEXOT_CODE                              = "F";
		public const string ACCRUE_FLEXBOTH_CODE                            = "G";
		public const string ACCRUE_THEORETICAL_CODE                         = "N";

		//------------------------------------------------------------
		// Time Unit Constants
		//------------------------------------------------------------
		public const string UNIT_HOUR                                       = "Hours";
		public const string UNIT_DAY                                        = "Days";
		/// <summary>
		/// UNIT_PER and UNIT_PER_CODE are both "%", so this is the only unit whose stored code and
		/// shown label are the same text.
		/// </summary>
		public const string UNIT_PER                                        = "%";
		public const string UNIT_MONTH                                      = "Months";
		public const string UNIT_YEAR                                       = "Years";
		public const string UNIT_NONE                                       = "None";	

		/// <summary>
		/// Five of the six codes are the first letter of their label; the percent unit keeps its
		/// symbol instead. Pair each code with its label by name, not by position, since the two
		/// lists run in different orders.
		/// </summary>
		public const string UNIT_NONE_CODE                                  = "N";
		public const string UNIT_HOUR_CODE                                  = "H";
		public const string UNIT_DAY_CODE                                   = "D";
		public const string UNIT_PER_CODE                                   = "%";
		public const string UNIT_MONTH_CODE                                 = "M";
		public const string UNIT_YEAR_CODE                                  = "Y";

		//------------------------------------------------------------
		// Licence Type Constants
		//------------------------------------------------------------
		public const string LICENCE_TYPE_BOTH                               = "B";
		/// <summary>
		/// "B" here is the same letter as ACCRUE_BOTH_CODE and DEFAULT_VIEW_BULKTIME, so a licence
		/// value must only be compared against this group.
		/// </summary>
		public const string LICENCE_TYPE_ENTRYTOOLS                         = "T";
		public const string LICENCE_TYPE_PRO                                = "P";
		public const string LICENCE_TYPE_NONE                               = "N";
	   
		//------------------------------------------------------------
		// Timesheet Overtime Rate vs Cost options
		//------------------------------------------------------------
		public const string OVERTIME_RATE                                   = "W";
		public const string OVERTIME_COST                                   = "C";
	    
		//------------------------------------------------------------
		// Employee Default View options
		//------------------------------------------------------------
		public const string DEFAULT_VIEW_TIMER                              = "T";
		/// <summary>
		/// The timesheet view uses "M" and the expense view "X", the same letters as
		/// CUSTOMFIELD_LINKTYPE_TIME and CUSTOMFIELD_LINKTYPE_EXPENSE.
		/// </summary>
		public const string DEFAULT_VIEW_TIMESHEET                          = "M";
		public const string DEFAULT_VIEW_BULKTIME                           = "B";
		public const string DEFAULT_VIEW_EXPENSE                            = "X";
		public const string DEFAULT_VIEW_ESTIMATE                           = "E";
		public const string DEFAULT_VIEW_WELCOME                            = "W";
	    
		//------------------------------------------------------------
		// Color Constants
		//------------------------------------------------------------
		public const int COLOR_DATAGRID_ITEM                                = 239 + (231 * 256) + (231 * 65536);
		/// <summary>
		/// Each colour packs three values from 0 to 255 into one int, the first in the lowest byte,
		/// the second multiplied by 256 and the third by 65536; here 255 + 65280 + 16711680 =
		/// 16777215, all three at their highest.
		/// </summary>
		public const int COLOR_DATAGRID_ALTERITEM                           = 255 + (255 * 256) + (255 * 65536);
		/// <summary>
		/// Worked through the same packing: 234 + 214*256 + 214*65536 = 234 + 54784 + 14024704 =
		/// 14079722.
		/// </summary>
		public const int COLOR_DATAGRID_SELECTEDITEM                        = 234 + (214 * 256) + (214 * 65536);
		/// <summary>
		/// Worked through the same packing: 153 + 94*256 + 67*65536 = 153 + 24064 + 4390912 =
		/// 4415129.
		/// </summary>
		public const int COLOR_HEADLINE                                     = 153 + (94 * 256) + (67 * 65536);

        /// <summary>
        /// Index 0 is Monday and index 6 is Sunday, so a System.DayOfWeek value, where Sunday is 0,
        /// has to be shifted before it is used as an index here.
        /// </summary>
        public string[] DAYS                                                = new string[]{"Monday",
                                                                                           "Tuesday",
                                                                                           "Wednesday",
                                                                                           "Thursday",
                                                                                           "Friday",
                                                                                           "Saturday",
                                                                                           "Sunday"};

        /// <summary>
        /// Index 0 is January, so a month number counted from 1 must have 1 taken off first, for
        /// example month 3 reads MONTHS[2], "March".
        /// </summary>
        public string[] MONTHS                                              = new string[]{"January",
                                                                                           "February",
                                                                                           "March",
                                                                                           "April",
                                                                                           "May",
                                                                                           "June",
                                                                                           "July",
                                                                                           "August",
                                                                                           "September",
                                                                                           "October",
                                                                                           "November",
                                                                                           "December"};

		//------------------------------------------------------------
		// Time - project task
		//------------------------------------------------------------
		public const int COMMON_UNUSED_PRO_TASK                             = 0;

		//------------------------------------------------------------
		// Project - if leave
		//------------------------------------------------------------
		public const int LEAVE_PROJECT                                      = 99;

        //------------------------------------------------------------
        //Common - default Guid
        //------------------------------------------------------------
        public const string COMMON_GUID_ZERO                                = "{00000000-0000-0000-0000-000000000000}"; 

        //------------------------------------------------------------
        //Overtime - Client 
        //------------------------------------------------------------     
        public const int OVETIME_CLIENT_BILLABLE                            = 0; 
        /// <summary>
        /// Billable is 0 and non-billable is 1; any other integer matches neither constant.
        /// </summary>
        public const int OVETIME_CLIENT_NONBILLABLE                         = 1;

    }
}
