using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.domain.Constants;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>The employee's vacation entitlement of the year and the vacation days taken in it; null without an entitlement.</summary>
        public VacationResumeDto GetVacationResumeDto(Guid idEmployee, int year)
        {
            DataTable table = db.Query("SELECT total, older, (SELECT coalesce(sum(numberDays), 0) FROM vacations WHERE idEmployees = @p0 AND extract(year FROM startDate) = @p1) AS used"
                + " FROM vacationEntitlements WHERE idEmployees = @p0 AND year = @p1", idEmployee, year);
            if (table.Rows.Count == 0) return null;
            DataRow row = table.Rows[0];
            return new VacationResumeDto { Total = Convert.ToDouble(row["total"]), Older = Convert.ToDouble(row["older"]), Used = Convert.ToDouble(row["used"]) };
        }

        /// <summary>Clears the mark of a system absence on the employee's work resume of that day.</summary>
        public void SetWorkResumeSystemAbsencesDeleted(Guid idEmployee, DateTime date)
        {
            db.Execute("UPDATE workResumes SET systemAbsence = false WHERE idEmployees = @p0 AND date = @p1", idEmployee, date.Date);
        }

        /// <summary>Records on the request that tracks the record whether it is approved or deleted, and by whom.</summary>
        public void CheckTrackingRequests(Guid idRecord, string table, Guid idEmployee, bool approved, bool deleted, Guid idEmployeeChanged)
        {
            db.Execute("INSERT INTO trackingRequests VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) ON CONFLICT (idRecord)"
                + " DO UPDATE SET approved = @p3, deleted = @p4, idEmployeeChanged = @p5, changedDate = @p6",
                idRecord, table, idEmployee, approved, deleted, idEmployeeChanged, DateTime.Now);
        }

        /// <summary>Recomputes the hours of that reason the employee used in the date's year.</summary>
        public void RecalcEmployeeContingentValues(Guid idEmployee, DateTime date, Guid idReasons)
        {
            db.Execute("INSERT INTO contingentValues SELECT @p0, @p1, @p2, coalesce(sum(hours), 0) FROM absences"
                + " WHERE idEmployees = @p0 AND reason = @p1 AND extract(year FROM startDate) = @p2"
                + " ON CONFLICT (idEmployees, idReasons, year) DO UPDATE SET used = excluded.used", idEmployee, idReasons, date.Year);
        }

        /// <summary>Recomputes the employee's work resume of the day: time worked between entry and exit movements (taken in pairs in time order) and hours of absence.</summary>
        public void RecalcData(Guid idEmployee, DateTime date)
        {
            List<DateTime> movements = db.Query("SELECT date FROM movements WHERE idEmployee = @p0 AND date BETWEEN @p1 AND @p2 ORDER BY date",
                idEmployee, date.Date, AppConstants.GetEndDay(date)).Rows.Cast<DataRow>().Select(r => (DateTime)r[0]).ToList();
            double worked = 0;
            for (int i = 0; i + 1 < movements.Count; i += 2)
            {
                worked += (movements[i + 1] - movements[i]).TotalHours;
            }
            double absence = Convert.ToDouble(db.Scalar("SELECT coalesce(sum(hours), 0) FROM absences WHERE idEmployees = @p0 AND startDate BETWEEN @p1 AND @p2",
                idEmployee, date.Date, AppConstants.GetEndDay(date)));
            db.Execute("INSERT INTO workResumes (idWorkResumes, idEmployees, date, workedHours, absenceHours) VALUES (@p0, @p1, @p2, @p3, @p4)"
                + " ON CONFLICT (idEmployees, date) DO UPDATE SET workedHours = @p3, absenceHours = @p4", Guid.NewGuid(), idEmployee, date.Date, worked, absence);
        }

        public void RecalcData(List<Guid> idsEmployees, DateTime date)
        {
            idsEmployees.ForEach(id => RecalcData(id, date));
        }
    }
}
