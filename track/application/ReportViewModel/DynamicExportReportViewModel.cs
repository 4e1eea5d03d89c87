using System;

namespace track.application.ReportViewModel
{
    /// <summary>One exported row: an absence, a vacation or an extra-hours record of one employee.</summary>
    public class DynamicExportReportViewModel
    {
        public string EntityType { get; set; }
        public Guid IdEmployees { get; set; }
        public int Number { get; set; }
        public string EmployeeNumber { get; set; }
        /// <summary>
        /// Rows in DynamicExportEngine never sets this.
        /// </summary>
        public string EmployeeName { get; set; }
        public DateTime Date { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime? EntryDateTime { get; set; }
        public DateTime? ExitDateTime { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Absence hours or the extra-hours quantity; it stays null for vacations.
        /// </summary>
        public TimeSpan? Quantity { get; set; }
        public string AbsenceMealAllowance { get; set; }
        public string VacationMealAllowance { get; set; }
    }
}
