using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application
{
    /// <summary>The signed-in user: their employee record, user, role, the employees they see and their date filters.</summary>
    public class EmployeeDetails
    {
        public EmployeeDto Employee { get; set; }
        public UserDto User { get; set; }
        public RoleDto Role { get; set; }
        public List<EmployeeAggregateDto> EmployeeList { get; set; } = new List<EmployeeAggregateDto>();
        public DateTime StartDateFilters { get; set; } = DateTime.Today;
        public DateTime EndDateFilters { get; set; } = DateTime.Today;
    }
}
