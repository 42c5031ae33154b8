/*
 * Supplies fixed key strings and numbers for the web layer: session keys, entry values for
 * category pages, and two layout sizes. Every member is a compile-time constant read through the
 * type name. C# copies const values into each calling assembly when it is built, so a changed
 * value only reaches callers once they are rebuilt.
 */
using StringList = System.Collections.ArrayList;
using System.Collections;

namespace Privotia.TrackIT.WASP
{
    public class Constant
    {
        //---------------------------------------------------------------------------
        // Session Variables
        //---------------------------------------------------------------------------
        public const string SESSIONVARIABLE_SESSIONID                       = "session_id";             // SESSIONVARIABLE_SESSIONID
        /// <summary>
        /// Each key must be the same text wherever the value is stored and wherever it is read
        /// back, so changing one here moves where every caller looks.
        /// </summary>
        public const string SESSIONVARIABLE_USERID                          = "user_id";                // SESSIONVARIABLE_USERID
        public const string SESSIONVARIABLE_DBASEID                         = "dbase_id";               // SESSIONVARIABLE_DBASEID
        
        //---------------------------------------------------------------------------
        // Query string variables for page_id = category
        //---------------------------------------------------------------------------        
        public const string QUERYSTRING_CATEGORY_TIME_ADD                   = "time_new";               // QUERYSTRING_CATEGORY_TIME_ADD
        /// <summary>
        /// Each value joins an entity word and an action word with an underscore, for example time
        /// and edit give "time_edit"; the add action is spelled "new", as in "time_new".
        /// </summary>
        public const string QUERYSTRING_CATEGORY_TIME_EDIT                  = "time_edit";              // QUERYSTRING_CATEGORY_TIME_EDIT
        public const string QUERYSTRING_CATEGORY_TIME_BROWSE                = "time_browse";            // QUERYSTRING_CATEGORY_TIME_BROWSE
        public const string QUERYSTRING_CATEGORY_TIME_DELETE                = "time_delete";            // QUERYSTRING_CATEGORY_TIME_DELETE

        /// <summary>
        /// The expense values follow the same four actions and the same spelling rule as the time
        /// values, so a page can build either set by swapping the entity word.
        /// </summary>
        public const string QUERYSTRING_CATEGORY_EXPENSE_ADD                = "expense_new";            // QUERYSTRING_CATEGORY_EXPENSE_ADD
        public const string QUERYSTRING_CATEGORY_EXPENSE_EDIT               = "expense_edit";           // QUERYSTRING_CATEGORY_EXPENSE_EDIT
        public const string QUERYSTRING_CATEGORY_EXPENSE_BROWSE             = "expense_browse";         // QUERYSTRING_CATEGORY_EXPENSE_BROWSE       
        public const string QUERYSTRING_CATEGORY_EXPENSE_DELETE             = "expense_delete";         // QUERYSTRING_CATEGORY_EXPENSE_DELETE
        
        //---------------------------------------------------------------------------
        // General Page layout settings
        //---------------------------------------------------------------------------
        public const int SCREENSIZE_WIDTH                                   = 30;                       // SCREENSIZE_WIDTH        
        /// <summary>
        /// Both sizes are plain integers and no unit is fixed here, so any caller that uses them
        /// decides how they are scaled.
        /// </summary>
        public const int SCREENSIZE_HEIGTH                                  = 20;                       // SCREENSIZE_HEIGTH
    }
}
