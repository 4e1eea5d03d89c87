using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    [Table("employees")]
    public class EmployeeDto
    {
        [Key]
        public Guid IdEmployees { get; set; }
        public int Number { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string Name { get; set; }
        public Guid IdDepartment { get; set; }
        public Guid? IdProfile { get; set; }
        public DateTime JoinDateDecrypt { get; set; }
        public DateTime ExitDateDecrypt { get; set; }
        public string CompanyNumber { get; set; }
        public string CompanyName { get; set; }
        public bool Enable { get; set; } = true;
    }
}
