/*
 * Lets a user pick employees, a date range and any of three record kinds (absences, vacations,
 * extra hours), builds report rows for them, shows them in a grid and posts them to a remote HTTP
 * API. The rows are kept in session state, so they survive postbacks and callbacks. The Consult
 * click validates the filters and rebuilds the rows through GetData and DynamicExportEngine. Every
 * later request rebinds the grid from the session. The Export click reads the same rows, splits
 * them into assiduity and extra-hour records, and posts each batch in one call after a connection
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.UI;
using DevExpress.Web;
using track.application;
using track.application.ReportViewModel;
using track.application.Dtos.Aggregates;
using track.application.Logic.ImportExport;
using track.domain.Constants;
using track.infrastructure.integration;
using track.infrastructure.logging;
using track.resources.Resources.Localization;

namespace time.track_portal.ImportExport
{
    public partial class UnikpeopleExport : BasePageExtended
    {
        /// <summary>
        /// Session-backed rows shared by the grid, GetData and the export. They are null until
        /// InitData sets an empty list on the first load, which is why the export handler checks
        /// for null.
        /// </summary>
        public List<DynamicExportReportViewModel> ExportRows
        {
            get => GetSessionValue<List<DynamicExportReportViewModel>>("UnikpeopleExportRows");
            set => SetSessionValue("UnikpeopleExportRows", value);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Access requires either a cloud deployment or the export licence module. A null
            // TimeTrackLogic or licence makes both tests false, and the page stops processing when
            // the check fails.
            if (!ValidateUserAccess(null, (TimeTrackLogic?.IsCloud() ?? false) || (TimeTrackLogic?.fLicence?.ModuleExportation ?? false)))
                return;

            LoadLanguageResources();

            // Only the first GET initialises filters and rows. Every postback or callback rebinds
            // the grid from the session, so the grid has its data source on each request.
            if (!IsCallback && !IsPostBack)
            {
                AddViewPageAudit("UnikpeopleExport", "");
                InitData();
            }
            else
            {
                BindGridView();
            }
        }

        /// <summary>
        /// Runs on every request, before the first-load branch, so labels and grid texts are set
        /// whatever the request type.
        /// </summary>
        private void LoadLanguageResources()
        {
            UpdateBreadcrumbText(Resx.ImportExport, "Unikpeople");
            SetActiveMenuItems("ParentImportExport", "UnikpeopleExport");
            ConfigureGridResources(ASPxGridView1);

            PageHeaderLabel.Text = "Unikpeople";

            ASPxLabelEmployees.Text = Resx.Employees + ":";
            ASPxLabelStartDate.Text = Resx.StartDate + ":";
            ASPxLabelEndDate.Text = Resx.EndDate + ":";
            ASPxLabelTypes.Text = Resx.ExportType + ":";
            ButtonConsult.Text = Resx.Consult;
            ButtonExport.Text = Resx.Export + " API";
        }

        private void BindGridView()
        {
            ASPxGridView1.DataSource = ExportRows;
            ASPxGridView1.DataBind();
        }

        private void InitData()
        {
            // Clears rows left in the session by an earlier visit, so a fresh page never shows
            // stale results.
            ExportRows = new List<DynamicExportReportViewModel>();
            // Restores the dates stored by the last successful Consult.
            ASPxDateEditStartDate.Date = TimeTrackLogic.Logic.EmployeeDetails.StartDateFilters;
            ASPxDateEditEndDate.Date = TimeTrackLogic.Logic.EmployeeDetails.EndDateFilters;
            LoadTypes();
        }

        private void LoadTypes()
        {
            // The list box sits inside the drop-down's template. If it is not found, no types are
            // loaded, and Consult later stops with an info alert.
            var listBox = (ASPxListBox)ASPxDropDownEditTypes.FindControl("listBoxTypes");
            if (listBox == null)
            {
                return;
            }

            listBox.DataSource = GetFixedTypeItems();
            listBox.DataBind();

            // All types start selected, then the drop-down text is synced to match the selection.
            foreach (ListEditItem item in listBox.Items)
            {
                item.Selected = true;
            }

            SyncDropDownTextFromListBox(ASPxDropDownEditTypes, "listBoxTypes");
        }

        /// <summary>
        /// The Ids must match the switch cases in BuildRowsByEntityType and the EntityType
        /// comparisons in ExportToApiAsync.
        /// </summary>
        private static List<SimpleItem> GetFixedTypeItems()
        {
            return new List<SimpleItem>
            {
                new SimpleItem { Id = "absences", Name = Resx.Absences },
                new SimpleItem { Id = "vacations", Name = Resx.Vacations },
                new SimpleItem { Id = "extra_hours", Name = Resx.ExtraHours }
            };
        }

        protected void ButtonConsult_Click(object sender, EventArgs e)
        {
            // The checks run in order: dates, then employees, then types. Each failure alerts and
            // returns without touching ExportRows, so the grid keeps its previous results.
            if (ASPxDateEditEndDate.Date < ASPxDateEditStartDate.Date)
            {
                ShowAlertBox(Resx.TheStartDateMayNotExceedTheEndDate, "Error");
                return;
            }

            var selectedEmployees = SelectionTree.TreeDeps.GetSelectedNodes();
            if (selectedEmployees.Count == 0)
            {
                ShowAlertBox(Resx.YouMustSelectAtLeastOneEmployee, "Warning");
                return;
            }

            var selectedTypes = GetSelectedEntityTypes();
            if (selectedTypes.Count == 0)
            {
                ShowAlertBox(Resx.NoDataToDisplayCheckIfHaveCodesParameterized, "Info");
                return;
            }

            // Stored before the query so that the next first load restores these dates.
            TimeTrackLogic.Logic.EmployeeDetails.StartDateFilters = ASPxDateEditStartDate.Date;
            TimeTrackLogic.Logic.EmployeeDetails.EndDateFilters = ASPxDateEditEndDate.Date;

            // The start is truncated to midnight, and the end date goes through
            // AppConstants.GetEndDay.
            var startDate = ASPxDateEditStartDate.Date.Date;
            var endDate = AppConstants.GetEndDay(ASPxDateEditEndDate.Date);

            GetData(selectedTypes, startDate, endDate);
        }

        private void GetData(List<string> selectedTypes, DateTime startDate, DateTime endDate)
        {
            // Reset first, so that an empty selection or result clears the grid.
            ExportRows = new List<DynamicExportReportViewModel>();
            // Ids come from the report selection, and Distinct collapses an employee reached by
            // several nodes into one id.
            var idsEmployees = SelectionTree.GetSelectedNodesReport()
                .Select(x => x.IdEmployees)
                .Distinct()
                .ToList();

            if (idsEmployees.Count == 0)
            {
                BindGridView();
                return;
            }

            var idsEmployeesSet = new HashSet<Guid>(idsEmployees);
            // GroupBy keeps the first entry per id, so duplicates in EmployeeList cannot make
            // ToDictionary throw. Selected ids missing from EmployeeList stay in idsEmployees but
            // have no dictionary entry.
            var employeesById = EmployeeDetails.EmployeeList
                .Where(x => idsEmployeesSet.Contains(x.IdEmployees))
                .GroupBy(x => x.IdEmployees)
                .ToDictionary(g => g.Key, g => g.First());

            var engine = new DynamicExportEngine(TimeTrackLogic.Logic);

            // Rows are appended in the order the types were selected.
            foreach (var entityType in selectedTypes)
            {
                ExportRows.AddRange(BuildRowsByEntityType(engine, idsEmployees, employeesById, entityType, startDate, endDate));
            }

            MergeEmployee(ExportRows);

            // The grid is still bound after the alert, so it shows the empty result.
            if (ExportRows.Count == 0)
            {
                ShowAlertBox(Resx.NoDataToDisplayCheckIfHaveCodesParameterized, "Info");
            }

            BindGridView();
        }

        private static List<DynamicExportReportViewModel> BuildRowsByEntityType(
            DynamicExportEngine engine,
            List<Guid> idsEmployees,
            Dictionary<Guid, EmployeeAggregateDto> employeesById,
            string entityType,
            DateTime startDate,
            DateTime endDate)
        {
            // Blank or unrecognised types yield no rows instead of an error.
            if (string.IsNullOrWhiteSpace(entityType))
            {
                return new List<DynamicExportReportViewModel>();
            }

            // Trimming and lowercasing let values like " Absences " match their case.
            switch (entityType.Trim().ToLowerInvariant())
            {
                case "absences":
                    return engine.BuildAbsenceRows(idsEmployees, employeesById, startDate, endDate, false, false);
                case "vacations":
                    return engine.BuildVacationRows(idsEmployees, employeesById, startDate, endDate, false, false);
                case "extra_hours":
                    return engine.BuildExtraHoursRows(idsEmployees, employeesById, startDate, endDate, false);
                default:
                    return new List<DynamicExportReportViewModel>();
            }
        }

        protected void ButtonExport_Click(object sender, EventArgs e)
        {
            // The export uses the rows from the last Consult stored in session, not the current
            // filter controls. Changing the dates without consulting again exports the old rows.
            if (ExportRows == null || ExportRows.Count == 0)
            {
                ShowAlertBox(Resx.TheTableHasNoData, "Error");
                return;
            }

            // All six connection fields must be non-empty. A value of only spaces still passes
            // this check.
            if (string.IsNullOrEmpty(ASPxTextBoxAuthUrl.Text) || string.IsNullOrEmpty(ASPxTextBoxApiUrl.Text) ||
                string.IsNullOrEmpty(ASPxTextBoxAuthCode.Text) || string.IsNullOrEmpty(ASPxTextBoxLogin.Text) ||
                string.IsNullOrEmpty(ASPxTextBoxPassword.Text) || string.IsNullOrEmpty(ASPxTextBoxEntityCode.Text))
            {
                ShowAlertBox(Resx.YouMustFillAllFieldsWithValidValues, "Error");
                return;
            }

            // Blocks the request thread until the async export finishes. ExportToApiAsync catches
            // its own exceptions, so Wait does not rethrow them.
            Task.Run(() => ExportToApiAsync()).Wait();
        }

        private async Task ExportToApiAsync()
        {
            try
            {
                // Sets TLS 1.2 on ServicePointManager, which applies to every later connection in
                // the process, not just this call.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                var api = new UnikpeopleApi(
                    TimeTrackLogic.Logic,
                    ASPxTextBoxAuthUrl.Text,
                    ASPxTextBoxApiUrl.Text,
                    ASPxTextBoxAuthCode.Text,
                    ASPxTextBoxLogin.Text,
                    ASPxTextBoxPassword.Text);

                // When the connection test fails, nothing is built or posted.
                if (!await api.TestConnectionAsync())
                {
                    ShowAlertBox(Resx.AnErrorOccurredCommunicatingWithTheServerPleaseCheckYourConnectionAndTryAgain,
                        "Error");
                    return;
                }

                var entityCode = ASPxTextBoxEntityCode.Text;
                var assiduityRecords = new List<UnikpeopleApi.UnikpeopleAssiduityRecord>();
                var extraHourRecords = new List<UnikpeopleApi.UnikpeopleExtraHourRecord>();

                foreach (var row in ExportRows)
                {
                    // Falls back to the numeric Number when EmployeeNumber is empty, e.g. "" with
                    // Number 42 sends "42".
                    var empNumber = string.IsNullOrEmpty(row.EmployeeNumber) ? row.Number.ToString() : row.EmployeeNumber;

                    // Any row that is not extra_hours goes to the assiduity batch, including
                    // unknown types, which get a subsidy of 0.
                    if (string.Equals(row.EntityType, "extra_hours", StringComparison.OrdinalIgnoreCase))
                    {
                        extraHourRecords.Add(new UnikpeopleApi.UnikpeopleExtraHourRecord
                        {
                            codigo_entidade = entityCode,
                            num_funcionario = empNumber,
                            data_inicio = row.Date.ToString("yyyy-MM-dd"),
                            hora_inicio = row.EntryDateTime?.ToString("HH:mm") ?? string.Empty,
                            hora_fim = row.ExitDateTime?.ToString("HH:mm") ?? string.Empty,
                            tipo = row.Code ?? string.Empty,
                            quantidade = row.Quantity.HasValue ? (decimal)row.Quantity.Value.TotalHours : 0m,
                            qnt_subsidios = 0
                        });
                    }
                    else
                    {
                        // int.TryParse leaves 0 on failure, so "1" gives 1 and "yes" or null gives
                        // 0.
                        int subsidio = 0;
                        if (string.Equals(row.EntityType, "absences", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(row.AbsenceMealAllowance, out subsidio);
                        }
                        else if (string.Equals(row.EntityType, "vacations", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(row.VacationMealAllowance, out subsidio);
                        }

                        // A StartDate or EndDate equal to DateTime.MinValue counts as unset and
                        // falls back to the row's Date. Quantity is sent in hours, e.g. 1h30
                        // becomes 1.5, and a null Quantity sends 0.
                        assiduityRecords.Add(new UnikpeopleApi.UnikpeopleAssiduityRecord
                        {
                            codigo_entidade = entityCode,
                            num_funcionario = empNumber,
                            data_inicio = row.StartDate == DateTime.MinValue ? row.Date.ToString("yyyy-MM-dd") : row.StartDate.ToString("yyyy-MM-dd"),
                            data_fim = row.EndDate == DateTime.MinValue ? row.Date.ToString("yyyy-MM-dd") : row.EndDate.ToString("yyyy-MM-dd"),
                            hora_inicio = "00:00",
                            hora_fim = "00:00",
                            codigo = row.Code ?? string.Empty,
                            quantidade = row.Quantity.HasValue ? (decimal)row.Quantity.Value.TotalHours : 0m,
                            qnt_subsidios = subsidio
                        });
                    }
                }

                // Counts are per record, and each batch succeeds or fails as a whole. For example,
                // 10 assiduity records posted and 3 extra-hour records rejected report "10 OK, 3".
                int successCount = 0;
                int errorCount = 0;

                if (assiduityRecords.Count > 0)
                {
                    var (success, error) = await api.PostAssiduityAsync(assiduityRecords);
                    if (success)
                    {
                        successCount += assiduityRecords.Count;
                    }
                    else
                    {
                        errorCount += assiduityRecords.Count;
                        AppLog.Log.Error("Unikpeople PostAssiduity error: " + error, null);
                    }
                }

                if (extraHourRecords.Count > 0)
                {
                    var (success, error) = await api.PostExtraHoursAsync(extraHourRecords);
                    if (success)
                    {
                        successCount += extraHourRecords.Count;
                    }
                    else
                    {
                        errorCount += extraHourRecords.Count;
                        AppLog.Log.Error("Unikpeople PostExtraHours error: " + error, null);
                    }
                }

                // A type with no records adds to neither count, so a run with no records would
                // report 0 OK.
                if (errorCount == 0)
                {
                    ShowAlertBox($"{Resx.Export}: {successCount} {Resx.Records} OK", "Success");
                }
                else
                {
                    ShowAlertBox($"{Resx.Export}: {successCount} OK, {errorCount} {Resx.AnErrorOccurred}", "Warning");
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("UnikpeopleExport.ExportToApiAsync", ex);
                ShowAlertBox(Resx.ErrorCreatingFile, "Error");
            }
        }

        /// <summary>
        /// Drops blank values, trims the rest and removes duplicates without regard to case, e.g.
        /// ["Absences", " absences", ""] becomes ["Absences"].
        /// </summary>
        private List<string> GetSelectedEntityTypes()
        {
            var selectedValues = GetDropDownSelectedValues<string>(ASPxDropDownEditTypes, "listBoxTypes");
            return selectedValues
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Id/Name pair bound to the type list box. Both properties default to empty strings.
        /// </summary>
        private class SimpleItem
        {
            public string Id { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
        }
    }
}
