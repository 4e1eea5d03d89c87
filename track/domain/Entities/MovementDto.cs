using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    /// <summary>A clock movement of an employee; task-management movements pair into task periods.</summary>
    [Table("movements")]
    public class MovementDto
    {
        [Key]
        public Guid IdMoviments { get; set; }
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string Device { get; set; }
        public string WorkCode { get; set; }
        public bool? IsEntry { get; set; }
        public bool Trated { get; set; }
        public int AprovmentLevel { get; set; }
        public bool Approved { get; set; }
        public bool TaskManagement { get; set; }
        public bool Processed { get; set; }
    }

    [Table("taskPeriods")]
    public class TaskPeriodDto
    {
        [Key]
        public Guid IdTaskPeriods { get; set; }
        public Guid IdEmployee { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string WorkCode { get; set; }
    }
}
