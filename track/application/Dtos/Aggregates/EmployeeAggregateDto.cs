using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    /// <summary>An employee with the names of what it links to.</summary>
    public class EmployeeAggregateDto : EmployeeDto
    {
        public string DepartmentName { get; set; }
    }
}
