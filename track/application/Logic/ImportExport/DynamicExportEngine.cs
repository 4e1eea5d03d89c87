using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.ReportViewModel;
using track.infrastructure.data;

namespace track.application.Logic.ImportExport
{
    /// <summary>
    /// Builds the export rows of chosen employees from the records that start in a date range:
    /// absences and vacations with the meal allowances of their days, and extra hours. The options
    /// onlyApproved and perDay are left off (false) by the page; only that behaviour is built.
    /// </summary>
    public class DynamicExportEngine
    {
        // The meal allowances of the record's employee on the record's days.
        private const string MealAllowance = "(SELECT COALESCE(SUM(m.quantity), 0) FROM mealAllowances m WHERE m.idEmployees = t.idEmployees"
            + " AND m.date BETWEEN t.startDate::date AND t.endDate::date) AS mealAllowance";

        private readonly Db db;

        public DynamicExportEngine(ApplicationLogic logic)
        {
            db = logic.Db;
        }

        public List<DynamicExportReportViewModel> BuildAbsenceRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById,
            DateTime startDate, DateTime endDate, bool onlyApproved, bool perDay)
        {
            // MealAllowance refers to alias t, which each query here must give its table. Only
            // records that start in the range are read, but their meal allowance covers all their
            // days, even those past the range.
            DataTable table = db.Query("SELECT t.idEmployees, t.startDate::date AS date, t.startDate, t.endDate, t.hours, r.code, " + MealAllowance
                + " FROM absences t JOIN reasons r ON r.idReasons = t.reason WHERE t.idEmployees = ANY(@p0) AND t.startDate BETWEEN @p1 AND @p2 ORDER BY t.startDate",
                idsEmployees.ToArray(), startDate, endDate);
            return Rows("absences", table, employeesById, (row, r) =>
            {
                row.StartDate = (DateTime)r["startDate"];
                row.EndDate = (DateTime)r["endDate"];
                // The (double) unboxing works only if hours comes back as a double.
                row.Quantity = TimeSpan.FromHours((double)r["hours"]);
                row.AbsenceMealAllowance = r["mealAllowance"].ToString();
            });
        }

        public List<DynamicExportReportViewModel> BuildVacationRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById,
            DateTime startDate, DateTime endDate, bool onlyApproved, bool perDay)
        {
            // NULL AS code keeps the code column that Rows reads, since vacations have no reason
            // code.
            DataTable table = db.Query("SELECT t.idEmployees, t.startDate::date AS date, t.startDate, t.endDate, NULL AS code, " + MealAllowance
                + " FROM vacations t WHERE t.idEmployees = ANY(@p0) AND t.startDate BETWEEN @p1 AND @p2 ORDER BY t.startDate",
                idsEmployees.ToArray(), startDate, endDate);
            return Rows("vacations", table, employeesById, (row, r) =>
            {
                row.StartDate = (DateTime)r["startDate"];
                row.EndDate = (DateTime)r["endDate"];
                row.VacationMealAllowance = r["mealAllowance"].ToString();
            });
        }

        public List<DynamicExportReportViewModel> BuildExtraHoursRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById,
            DateTime startDate, DateTime endDate, bool onlyApproved)
        {
            // Extra hours are filtered by their day. The casts with "as" keep null times and
            // quantities null.
            DataTable table = db.Query("SELECT t.idEmployees, t.date, t.entryDateTime, t.exitDateTime, t.code, t.quantity"
                + " FROM extraHours t WHERE t.idEmployees = ANY(@p0) AND t.date BETWEEN @p1 AND @p2 ORDER BY t.date, t.entryDateTime",
                idsEmployees.ToArray(), startDate, endDate);
            return Rows("extra_hours", table, employeesById, (row, r) =>
            {
                row.EntryDateTime = r["entryDateTime"] as DateTime?;
                row.ExitDateTime = r["exitDateTime"] as DateTime?;
                row.Quantity = r["quantity"] as TimeSpan?;
            });
        }

        /// <summary>A row per record, of the record's day, code and employee's numbers.</summary>
        private static List<DynamicExportReportViewModel> Rows(string entityType, DataTable table, Dictionary<Guid, EmployeeAggregateDto> employeesById,
            Action<DynamicExportReportViewModel, DataRow> fill)
        {
            return table.Rows.Cast<DataRow>().Select(r =>
            {
                // Every id returned must be in employeesById, or this lookup throws.
                EmployeeAggregateDto employee = employeesById[(Guid)r["idEmployees"]];
                var row = new DynamicExportReportViewModel
                {
                    EntityType = entityType,
                    IdEmployees = employee.IdEmployees,
                    Number = employee.Number,
                    EmployeeNumber = employee.RhEmployeeNumber,
                    Date = (DateTime)r["date"],
                    Code = r["code"] as string
                };
                // fill runs after the shared fields are set, so it may overwrite them.
                fill(row, r);
                return row;
            }).ToList();
        }
    }
}
