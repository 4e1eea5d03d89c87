using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    [Table("departments")]
    public class DepartmentDto
    {
        [Key]
        public Guid IdDepartment { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid? IdFather { get; set; }
    }
}
