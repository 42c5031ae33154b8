/*
 * Looks up an employee's project and task assignments and the overtime types attached to them.
 * Each static method builds a SELECT from the given employee, project and task IDs and returns the
 * open SqlDataReader from TWDatabase.ReadDataToReader, which the caller reads and closes. Every ID
 * first goes through CommonFunction.SqlInteger, so a value that is not a whole number becomes NULL
 * in the query and, under standard null comparison, matches no rows. The constructors only set up
 * the designer container, and the query methods share no state.
 */
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web.UI;
using Privotia.TrackIT;

namespace Privotia.TrackIT.TrackITComponent
{
    public class Assignment : System.ComponentModel.Component
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Assignment(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public Assignment()
        {
            InitializeComponent();
        }
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public static SqlDataReader GetTaskAssignmentWithProject(string UID, string PID)
        {
            // The inner join to PROJECT drops assignments whose project row no longer exists, and
            // the COMMON_UNUSED_PRO_TASK ID is filtered out of the list.
            string SQL="SELECT TASK.ID AS TASID, TASK.NAME AS TASNAME " 
                +" FROM TASK INNER JOIN " 
                +" ASSIGN ON TASK.ID = ASSIGN.TASK INNER JOIN " 
                +" PROJECT ON ASSIGN.PROJECT = PROJECT.ID " 
                +" WHERE (ASSIGN.EMPLOYEE = "+CommonFunction.SqlInteger(UID)+" ) AND (ASSIGN.PROJECT = "+CommonFunction.SqlInteger(PID)+" ) AND (TASK.ID <> "+CONSTANT.COMMON_UNUSED_PRO_TASK+" ) ORDER BY TASK.NAME ";
            return TWDatabase.ReadDataToReader(SQL);
        }
        public static SqlDataReader GetAllTaskAssignment(string UID, string PID)
        {
            // Covers every project the employee is assigned to. The hours are cast to text and
            // appended to the task name, so the display text carries the assigned hours in
            // brackets.
            string SQL = "SELECT TASK.ID AS TASID, PROJECT.ID AS PROID, TASK.NAME + ' (' + CAST(ASSIGN.HOURS AS varchar(20)) + ' hrs)' AS TASNAME, " +
            " PROJECT.NAME AS PRONAME" +
            " FROM TASK,PROJECT,ASSIGN WHERE TASK.ID=ASSIGN.TASK AND PROJECT.ID=ASSIGN.PROJECT " +
            " AND ASSIGN.[EMPLOYEE]=" + CommonFunction.SqlInteger(UID) +
            " ORDER BY TASK.NAME";

			return TWDatabase.ReadDataToReader(SQL);
        }

		public static SqlDataReader GetProjectAssignment(string UID)
		{
			// ASSIGN holds a row per task, so an employee with three tasks on one project yields
			// three joined rows; GROUP BY collapses them to one row per project.
			string SQL="SELECT PROJECT.ID, PROJECT.NAME FROM PROJECT,ASSIGN " 
			+" WHERE PROJECT.ID=ASSIGN.PROJECT " 
			+" AND ASSIGN.EMPLOYEE="+CommonFunction.SqlInteger(UID)+" AND PROJECT.ID<>"+CONSTANT.COMMON_UNUSED_PRO_TASK+" " 
			+" GROUP BY PROJECT.ID,PROJECT.NAME ORDER BY PROJECT.NAME";
			return TWDatabase.ReadDataToReader(SQL);
		}

		public static SqlDataReader GetASSIGNOT_Company(string UID, string PID,string TID)
		 {
			// TYPE 'W' selects the company overtime rows, and GetASSIGNOT_Client differs only in
			// asking for 'C'. Because of the left join, an ASSIGNOT row with no matching OVERTIME
			// row still comes back with NULL name and ID.
			string SQL="SELECT OVERTIME.NAME, OVERTIME.ID FROM ASSIGNOT LEFT OUTER JOIN OVERTIME ON ASSIGNOT.OVERTIME = OVERTIME.ID WHERE " 
			 +" ASSIGNOT.EMPLOYEE = " +CommonFunction.SqlInteger(UID)+ " AND ASSIGNOT.PROJECT="+CommonFunction.SqlInteger(PID)+ "  AND ASSIGNOT.TASK="+CommonFunction.SqlInteger(TID)+" AND ASSIGNOT.TYPE='W' ";
			 return TWDatabase.ReadDataToReader(SQL);
		 }

        public static SqlDataReader GetASSIGNOT_Client(string UID, string PID, string TID)
        {
			string SQL = "SELECT OVERTIME.NAME, OVERTIME.ID FROM ASSIGNOT " +
			" LEFT OUTER JOIN OVERTIME ON ASSIGNOT.OVERTIME = OVERTIME.ID WHERE " +
			" ASSIGNOT.EMPLOYEE = " + CommonFunction.SqlInteger(UID) + " AND ASSIGNOT.PROJECT=" + CommonFunction.SqlInteger(PID) + "  AND ASSIGNOT.TASK=" + CommonFunction.SqlInteger(TID) + " AND ASSIGNOT.TYPE='C' ";
			return TWDatabase.ReadDataToReader(SQL);
		}
	}
}
