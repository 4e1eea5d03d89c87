using System;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    /// <summary>An absence with its reason, its employee's name and how many justification files it has.</summary>
    public class AbsenceWithReasonDto
    {
        public Guid IdAbsences { get; set; }
        public Guid IdReasons { get; set; }
        public Guid IdEmployee { get; set; }
        public DateTime StartDate { get; set; }
        public string ReasonName { get; set; }
        public int JustificationsCount { get; set; }
        public string EmployeeName { get; set; }
        public AbsenceDto Absence { get; set; }
        public ReasonDto Reason { get; set; }
    }

    /// <summary>An employee's vacation days of a year: entitled, carried over from before, used.</summary>
    public class VacationResumeDto
    {
        public double Total { get; set; }
        public double Older { get; set; }
        public double Used { get; set; }
    }
}
