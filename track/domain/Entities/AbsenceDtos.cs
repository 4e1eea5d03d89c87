using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    [Table("absences")]
    public class AbsenceDto
    {
        [Key]
        public Guid IdAbsences { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid Reason { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public double Hours { get; set; }
        public string Comments { get; set; }
        public bool SetBySoftware { get; set; }
        public bool Approved { get; set; }
        [NotMapped]
        public bool IsNew { get; set; }
    }

    [Table("reasons")]
    public class ReasonDto
    {
        [Key]
        public Guid IdReasons { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    [Table("vacations")]
    public class VacationDto
    {
        [Key]
        public Guid IdVacations { get; set; }
        public Guid IdEmployees { get; set; }
        public DateTime DateOfProccess { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public double NumberDays { get; set; }
    }

    /// <summary>An employee's day.</summary>
    [Table("workResumes")]
    public class WorkResumeDto
    {
        [Key]
        public Guid IdWorkResumes { get; set; }
        public Guid IdEmployees { get; set; }
        public DateTime Date { get; set; }
    }
}
