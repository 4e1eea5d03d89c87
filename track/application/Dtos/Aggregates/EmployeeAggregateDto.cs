using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    /// <summary>An employee, as the signed-in user's list of employees holds it.</summary>
    public class EmployeeAggregateDto : EmployeeDto
    {
    }
}
