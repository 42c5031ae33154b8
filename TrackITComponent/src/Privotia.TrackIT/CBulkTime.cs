/*
 * Holds one bulk time entry in public fields: date, project and task IDs and names, total,
 * editability, description, custom field text, and cost and rate IDs. GetAllObjects packs these
 * into an 11-slot array in a fixed order.
 */
using System;

namespace Privotia.TrackIT
{
	public class CBulkTime
	{
        public DateTime m_dDate;
        public int m_iProjectID;
        public int m_iTaskID;
        public string m_sProjectName;
        public string m_sTaskName;
        public double m_dTotal;
        public bool m_bEditable;
        public string m_strDesc;
        public string m_strCustomFields;
        public int m_iCOSTID;
        public int m_iRATEID;
        
        public CBulkTime()
		{
            // New entries start editable; every other field keeps its type default.
            m_bEditable = true;
		}

        public object[] GetAllObjects()
        {
            // The slot order differs from the field order, because each name follows its ID
            // (project ID 1, name 2; task ID 3, name 4). Consumers rely on these positions.
            object[] o = new object[11];
            o[0] = m_dDate;
            o[1] = m_iProjectID;
            o[2] = m_sProjectName;
            o[3] = m_iTaskID;
            o[4] = m_sTaskName;
            o[5] = m_dTotal;
            o[6] = m_bEditable;
            o[7] = m_strDesc;
            o[8] = m_strCustomFields;
            o[9] = m_iCOSTID;
            o[10] = m_iRATEID;

            return o;
        }
    }
}
