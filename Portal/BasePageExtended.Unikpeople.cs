using System.Collections.Generic;
using System.Linq;
using track.application.ReportViewModel;

/// <summary>The Unikpeople export's part of the base page.</summary>
public partial class BasePageExtended
{
    /// <summary>Fills the name of each row's employee from the signed-in user's list.</summary>
    public void MergeEmployee(List<DynamicExportReportViewModel> rows) =>
        rows.ForEach(r => r.EmployeeName = EmployeeDetails.EmployeeList.First(e => e.IdEmployees == r.IdEmployees).Name);
}
