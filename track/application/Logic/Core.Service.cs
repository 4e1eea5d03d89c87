using System;
using System.Data;
using System.Linq;
using track.domain.Entities;
using track.domain.Filters;

namespace track.application.Logic
{
    /// <summary>The engine methods the service runs on the movements.</summary>
    public partial class Core
    {
        /// <summary>
        /// Each employee's schedule on each day from @p0 to @p1: the profile valid that day, its
        /// month schedule for that month and that day's schedule. Callers add a WHERE clause.
        /// </summary>
        public const string DaySchedulesSql = @"SELECT e.idEmployees, e.number, e.name, d::date AS date, s.name AS schedule,
            s.entryHour::time AS entryHour, s.exitHour::time AS exitHour
            FROM employees e CROSS JOIN generate_series(@p0::timestamp, @p1::timestamp, interval '1 day') d
            JOIN employeeProfiles ep ON ep.idEmployee = e.idEmployees AND d BETWEEN ep.dataInit AND ep.dataEnd
            JOIN profileMonthSchedules pm ON pm.idProfile = ep.idProfile AND pm.year = extract(year FROM d) AND pm.month = extract(month FROM d)
            JOIN monthSchedules ms ON ms.idMonthSchedules = pm.idMonthSchedules
            JOIN schedules s ON s.idSchedules = (to_jsonb(ms) ->> ('day' || extract(day FROM d)))::uuid ";

        /// <summary>
        /// Analyses one movement: by its order among the employee's movements of that day it is an
        /// entry (1st, 3rd, ...) or an exit; it is then marked treated.
        /// </summary>
        public void NewMoviment(string device, int verifyMode, DateTime date, int number, int inOutMode, bool manual,
            string workCode, bool reanalyse, int idMovement, string idEmployee, string name)
        {
            long before = (long)db.Scalar("SELECT count(*) FROM movements WHERE idEmployee = @p0::uuid AND NOT taskManagement AND date >= @p1 AND date < @p2",
                idEmployee, date.Date, date);
            db.Execute("UPDATE movements SET isEntry = @p2, trated = true WHERE idEmployee = @p0::uuid AND date = @p1 AND NOT taskManagement",
                idEmployee, date, before % 2 == 0);
        }

        /// <summary>Marks a hand-classified movement treated; its classification stays.</summary>
        public void CheckMovementsParameters(string idEmployee, string workCode, DateTime date, string device, string latitude,
            string longitude, string observations, bool reanalyse)
        {
            db.Execute("UPDATE movements SET trated = true WHERE idEmployee = @p0::uuid AND date = @p1", idEmployee, date);
        }

        /// <summary>
        /// Gives each enabled employee marked for automatic ins and outs, who had a schedule
        /// yesterday and no movement that day, an entry and an exit at that schedule's hours.
        /// </summary>
        public void CheckAutomaticInsOuts()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            DataTable dt = db.Query(DaySchedulesSql + @"WHERE e.enable AND e.automaticInsOuts
                AND NOT EXISTS (SELECT 1 FROM movements m WHERE m.idEmployee = e.idEmployees AND m.date::date = d::date)", day, day);
            foreach (DataRow row in dt.Rows)
            {
                DateTime entry = day + (TimeSpan)row["entryHour"];
                DateTime exit = day + (TimeSpan)row["exitHour"];
                // A schedule whose exit is not after its entry ends the next day.
                if (exit <= entry) exit = exit.AddDays(1);
                foreach (var (date, isEntry) in new[] { (entry, true), (exit, false) })
                {
                    crud.Add(new MovementDto { IdEmployee = (Guid)row["idEmployees"], Number = (int)row["number"], Date = date,
                        Device = "Automatic", IsEntry = isEntry, Trated = true });
                }
            }
        }

        /// <summary>
        /// Pairs each employee's unprocessed task-management movements, in time order, into task
        /// periods (start, end) and marks them processed; an odd last one waits for its end.
        /// </summary>
        public void processTaskMoviments()
        {
            var pending = crud.GetByFilters<MovementDto>(new[] { CrudFilter.Equal("TaskManagement", true), CrudFilter.Equal("Processed", false) });
            foreach (var employee in pending.GroupBy(m => m.IdEmployee))
            {
                var movs = employee.OrderBy(m => m.Date).ToList();
                for (int i = 0; i + 1 < movs.Count; i += 2)
                {
                    crud.Add(new TaskPeriodDto { IdEmployee = employee.Key, StartDate = movs[i].Date, EndDate = movs[i + 1].Date, WorkCode = movs[i].WorkCode });
                    movs[i].Processed = movs[i + 1].Processed = true;
                    crud.Update(movs[i]);
                    crud.Update(movs[i + 1]);
                }
            }
        }
    }
}
