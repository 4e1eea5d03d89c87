using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    [Table("users")]
    public class UserDto
    {
        [Key]
        public Guid IdUsers { get; set; }
        public string Login { get; set; }
        public Guid? IdEmployee { get; set; }
        public Guid? IdRole { get; set; }
    }

    [Table("roles")]
    public class RoleDto
    {
        [Key]
        public Guid IdRoles { get; set; }
        public string Name { get; set; }
        public bool IsAdmin { get; set; }
    }
}
