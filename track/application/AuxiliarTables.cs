using System.Collections.Generic;
using track.application.Services;
using track.domain.Entities;

namespace track.application
{
    /// <summary>Lookup tables read once from the database and kept for the logic's lifetime.</summary>
    public class AuxiliarTables
    {
        private readonly CrudService crud;
        private List<DepartmentDto> departments;
        private List<EmployeeDto> employees;
        private List<ReasonDto> reasons;

        public AuxiliarTables(CrudService crud)
        {
            this.crud = crud;
        }

        /// <summary>
        /// Each list is read on first use and never refreshed, so later database changes show only
        /// in a new instance.
        /// </summary>
        public List<DepartmentDto> Departments => departments ?? (departments = crud.GetAll<DepartmentDto>());
        public List<EmployeeDto> Employees => employees ?? (employees = crud.GetAll<EmployeeDto>());
        public List<ReasonDto> Reasons => reasons ?? (reasons = crud.GetAll<ReasonDto>());
    }
}
