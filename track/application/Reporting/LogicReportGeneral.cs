using System;
using System.Collections;
using System.Data;
using System.Linq;
using track.application.Logic;

namespace track.application.Reporting
{
    /// <summary>Reads the data of the general attendance reports for a list of employees and a date window.</summary>
    public class LogicReportGeneral
    {
        /// <summary>
        /// Fills the daily data (one row per employee and day with movements, with its "number"),
        /// the schedule table (each employee's schedule per day), the absences and the movements
        /// per device over the window; the other tables and the flags are sections this report
        /// does not use.
        /// </summary>
        public void ConsultData(ApplicationLogic logic, ArrayList employeesIds, DateTime startDate, DateTime endDate, bool showAbsencesColor,
            bool includeSec, bool includePresence, bool includeDevice, bool onlyWithMovements, bool byDepartment,
            ref DataTable dtData, ref DataTable dtSec, ref DataTable dtPresence, ref DataTable dtDevice, ref DataTable dtAbsences,
            ref DataTable dtScheduleTable, ref DataTable dtDataPeriod, ref DataTable dtSecPeriod, ref DataTable dtPresencePeriod,
            ref DataTable dtDevicePeriod, ref DataTable dtAbsencesPeriod, params bool[] periodOptions)
        {
            Guid[] ids = employeesIds.Cast<string>().Select(Guid.Parse).ToArray();
            const string movements = " FROM movements m JOIN employees e ON e.idEmployees = m.idEmployee WHERE m.idEmployee = ANY(@p0) AND m.date BETWEEN @p1 AND @p2 AND NOT m.taskManagement ";
            dtData = logic.Db.Query("SELECT e.number, e.name, m.date::date AS date, min(m.date)::time AS firstMovement, max(m.date)::time AS lastMovement, count(*) AS movements"
                + movements + "GROUP BY e.number, e.name, m.date::date ORDER BY e.number, date", ids, startDate, endDate);
            dtDevicePeriod = logic.Db.Query("SELECT e.number, e.name, m.device, count(*) AS movements" + movements + "GROUP BY e.number, e.name, m.device ORDER BY e.number", ids, startDate, endDate);
            dtScheduleTable = logic.Db.Query(Core.DaySchedulesSql + "WHERE e.idEmployees = ANY(@p2) ORDER BY e.number, date", startDate, endDate, ids);
            dtScheduleTable.Columns.Remove("idEmployees");
            dtAbsences = logic.Db.Query(@"SELECT e.number, e.name, a.startDate, a.endDate, a.hours, r.name AS reason FROM absences a
                JOIN employees e ON e.idEmployees = a.idEmployees LEFT JOIN reasons r ON r.idReasons = a.reason
                WHERE a.idEmployees = ANY(@p0) AND a.startDate <= @p2 AND a.endDate >= @p1 ORDER BY e.number, a.startDate", ids, startDate, endDate);
        }
    }
}
