using System;
using track.domain.Entities;

namespace track.domain.DomainViewModels
{
    /// <summary>An employee's day as the employees' treatment page selects it.</summary>
    public class EmployeeTreatmentViewModel
    {
        public Guid IdEmployee { get; set; }
        public DateTime Date { get; set; }
        public WorkResumeDto WorkResume { get; set; }
    }
}
