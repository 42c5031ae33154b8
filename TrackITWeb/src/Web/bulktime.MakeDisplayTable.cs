using System;
using System.Data;

namespace Privotia.TrackIT.Web
{
	public partial class bulktime
	{
		/// <summary>
		/// Fills m_tbBulkTime with one row per project/task of the week: [0] project name, [1] task name,
		/// [2..8] hours of the days, [9] row total, [10] delete, [11] first day of the week, [12] project id,
		/// [13] task id, [14..20] descriptions, [21..27] custom fields, [28..34] OTRATEID, [35..41] OTCOSTID.
		/// The table kept by "save changes" is used while it is in the session.
		/// </summary>
		private void MakeDisplayTable()
		{
			DateTime dtStart = DateTime.Parse(this.txtDate.Text);
			DataTable dtTimes = GetBulkTime();

			for(int i = 0; i < 7; i++)
				m_bEditable[i] = true;

			m_tbBulkTime = new DataTable("BulkTimeTable");
			m_tbBulkTime.Columns.Add("PRONAME", typeof(string));
			m_tbBulkTime.Columns.Add("TASNAME", typeof(string));
			for(int i = 0; i < 7; i++)
				m_tbBulkTime.Columns.Add("day" + i.ToString(), typeof(double));
			m_tbBulkTime.Columns.Add("Total", typeof(double));
			m_tbBulkTime.Columns.Add("delete", typeof(bool));
			m_tbBulkTime.Columns.Add("WeekStart", typeof(DateTime));
			m_tbBulkTime.Columns.Add("ProjectID", typeof(int));
			m_tbBulkTime.Columns.Add("TaskID", typeof(int));
			foreach(string strName in new string[]{"desc", "custom", "otrateid", "otcostid"})
				for(int i = 0; i < 7; i++)
					m_tbBulkTime.Columns.Add(strName + i.ToString(), strName.StartsWith("ot") ? typeof(int) : typeof(string));

			foreach(DataRow drTime in dtTimes.Rows)
			{
				// Whole days from the week start: a start on the 3rd and an entry on the 5th give
				// 2. Entries outside the seven days are skipped.
				int iDay = ((DateTime)drTime["DATE"] - dtStart).Days;
				if(iDay < 0 || iDay > 6)
					continue;
				// One locked entry makes the whole day read-only for every row.
				if(!(bool)drTime["EDITABLE"])
					m_bEditable[iDay] = false;

				DataRow row = null;
				// Matched by project and task. A second entry for the same pair and day replaces
				// that day's hours and texts but is still added to the row total.
				foreach(DataRow drFound in m_tbBulkTime.Rows)
					if((int)drFound["ProjectID"] == (int)drTime["PROJECT"] && (int)drFound["TaskID"] == (int)drTime["TASK"])
						row = drFound;
				if(row == null)
				{
					row = m_tbBulkTime.NewRow();
					row[0] = drTime["PRONAME"];
					row[1] = drTime["TASNAME"];
					for(int i = 0; i < 7; i++)
					{
						row[2 + i] = 0.0;
						row[14 + i] = "";
						row[21 + i] = "";
						row[28 + i] = 0;
						row[35 + i] = 0;
					}
					row[9] = 0.0;
					row[10] = false;
					row[11] = dtStart;
					row[12] = drTime["PROJECT"];
					row[13] = drTime["TASK"];
					m_tbBulkTime.Rows.Add(row);
				}

				double dTotal = (double)drTime["TOTAL"];
				row[2 + iDay] = dTotal;
				row[9] = (double)row[9] + dTotal;
				row[14 + iDay] = drTime["DESC"] == DBNull.Value ? "" : drTime["DESC"];
				row[21 + iDay] = drTime["CUSTOMFILEDS"] == DBNull.Value ? "" : drTime["CUSTOMFILEDS"];
				row[28 + iDay] = drTime["OTRATEID"];
				row[35 + iDay] = drTime["OTCOSTID"];
			}

			// The session copy replaces everything read above, hours included; only m_bEditable
			// keeps the fresh read.
			if(Session["BulkTimeTable"] != null)
				m_tbBulkTime = (DataTable)Session["BulkTimeTable"];
		}
	}
}
