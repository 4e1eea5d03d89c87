/*
 * Shows one selected employee's absences for a single day in a DevExpress grid, where the user can
 * add an absence, change an absence's reason, delete it, or convert full-day absences into
 * vacation days. Page_Load checks access and sets localized texts on every request. On the first
 * plain request it records a view audit and fetches the day's absences into PanelAbsenceDtoList;
 * on postbacks and callbacks it rebinds the grid from that list without querying again. Each
 * action writes through TimeTrackLogic.Logic.CrudService, triggers recalculation where the code
 * calls for it, and then reloads the list with LoadInitData.
 */
using DevExpress.Web;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using track.domain.Constants;
using track.application.Dtos.Aggregates;
using track.infrastructure.logging;
using track.domain.Entities;
using System.Web.Hosting;
using track.application.Helpers;
using track.domain.Helpers;
using System.Security.Cryptography;
using Newtonsoft.Json;
using track.domain.Repositories;
using Resources = track.resources.Resources;
using track.domain.DomainViewModels;
using track.application.Services;
using static track.domain.Logic.TimeTrackLogic;


public partial class PanelAbsenceList : BasePageExtended
{
    /// <summary>
    /// Heading text for the absences section; this Portuguese default only stands until
    /// loadLanguageResources replaces it with the localized string, which happens on every request
    /// that passes the access check.
    /// </summary>
    protected string textAbsences = "Ausências";


    // CHAMADO AO CARREGAR A PÁGINA
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // When the access check fails, nothing else runs: no texts are set and no data is
            // bound.
            if (!ValidateUserAccess()) return;

            // Runs before the postback branch, so grid and button texts are set for callbacks as
            // well as full loads.
            loadLanguageResources();

            // Only the first plain request queries the repository; grid callbacks such as edit,
            // delete and custom buttons rebind from the cached list so their row indexes and keys
            // resolve against the same rows.
            if (!IsCallback && !IsPostBack)
            {
                AddViewPageAudit("Absences", string.Empty);
                LoadInitData();
            }
            else
            {
                BindGridView();
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, so the page still renders with whatever was bound before the
            // failure.
            AppLog.Log.Error(ex.Message, ex);
        }
    }


    //CHAMADOS NA PRIMEIRA CARGA DOS DADOS
    private void BindGridView()
    {
        // The reason combo column gets the reasons table as its item source on every bind, so it
        // can map IdReasons values to reasons; when no such column exists the grid is still bound.
        DevExpress.Web.GridViewDataComboBoxColumn gridEditComboColumn = ASPxGridView1.Columns.OfType<DevExpress.Web.GridViewDataComboBoxColumn>().FirstOrDefault(c => c.FieldName == nameof(AbsenceWithReasonDto.IdReasons));
        if (gridEditComboColumn != null)
        {
            gridEditComboColumn.PropertiesComboBox.DataSource = TimeTrackLogic.Logic.AuxiliarTables.Reasons;
        }

        ASPxGridView1.DataSource = PanelAbsenceDtoList;
        ASPxGridView1.DataBind();
    }

    private void loadLanguageResources()
    {
        ConfigureGridResources(ASPxGridView1);

        ButtonNew.Text = Resources.Localization.Resx.New;
        ASPxButtonJustify.Text = Resources.Localization.Resx.JustifyHolidays;

        textAbsences = Resources.Localization.Resx.Absences;
    }

    private void LoadInitData()
    {
        // Needs both the treatment list and a selected employee; otherwise nothing is fetched and
        // the grid keeps its earlier binding.
        if (EmployeesTreatmentList != null && EmployeeTreatmentViewModelSelected is not null)
        {
            // The query covers one employee, from WorkResume.Date up to the value
            // AppConstants.GetEndDay returns for that same date.
            PanelAbsenceDtoList = TimeTrackLogic.Logic.AbsenceRepository.GetAbsencesWithReasonListDto(
                    new List<Guid> { EmployeeTreatmentViewModelSelected.IdEmployee },
                    EmployeeTreatmentViewModelSelected.WorkResume.Date,
                    AppConstants.GetEndDay(EmployeeTreatmentViewModelSelected.WorkResume.Date));

            MergeEmployee(PanelAbsenceDtoList);

            BindGridView();
        }
    }


    // CHAMADAS ATRAVÉS DO CLIENTE
    protected void ButtonNew_Click(object sender, EventArgs e)
    {
        // Replaces any row picked earlier through the grid's view button with a blank selection
        // marked IsNew.
        PanelAbsenceAbsenceSelected = new()
        {
            Absence = new() { IsNew = true },
            Reason = new ReasonDto(),
        };

        // The reasons to choose from, after an empty one, so that none is chosen at first.
        DropDownListReason.DataSource = new[] { new ReasonDto() }.Concat(AuxiliarTables.Reasons);
        DropDownListReason.DataBind();

        // The panel is opened on the client by the showPanel script once the postback returns.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "showPanel", "showPanel();", true);
    }


    protected void ButtonSaveAbsence_Click(object sender, EventArgs e)
    {
        // The panel's new absence, on the selected day; one without a reason is refused.
        var reason = AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons.ToString() == DropDownListReason.SelectedValue);
        // The dropdown value is matched against the string form of each IdReasons. With no match,
        // or with no selected employee, a warning is shown and the panel is reopened for
        // correction.
        if (reason == null || EmployeeTreatmentViewModelSelected is null)
        {
            ShowAlertBox(Resources.Localization.Resx.YouMustFillAllFieldsWithValidValues, "Warning");
            ScriptManager.RegisterStartupScript(this, this.GetType(), "showPanel", "showPanel();", true);
            return;
        }

        // Start and end are offsets from midnight of the selected day; for example, a day at 00:00
        // plus "08:30" gives 08:30 on that day.
        DateTime day = EmployeeTreatmentViewModelSelected.WorkResume.Date.Date;
        // The TryParse results are ignored, so unreadable times become TimeSpan.Zero (midnight).
        // Hours use the invariant culture, so "7.5" reads as 7.5, while "7,5" fails and gives 0.
        TimeSpan.TryParse(TextBoxStart.Text, out TimeSpan start);
        TimeSpan.TryParse(TextBoxEnd.Text, out TimeSpan end);
        double.TryParse(TextBoxHours.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double hours);
        var absence = new AbsenceDto
        {
            IdEmployees = EmployeeTreatmentViewModelSelected.IdEmployee,
            Reason = reason.IdReasons,
            StartDate = day + start,
            EndDate = day + end,
            Hours = hours,
            Comments = TextBoxComments.Text,
        };

        // Contingent values are recalculated only after a successful add, and the full day only
        // when AutomaticRecalcData is on.
        if (TimeTrackLogic.Logic.CrudService.Add(absence))
        {
            TimeTrackLogic.Logic.Core.RecalcEmployeeContingentValues(absence.IdEmployees, day, absence.Reason);

            if (TimeTrackLogic.Logic.Parameters.ParametersDto.AutomaticRecalcData)
            {
                TimeTrackLogic.Logic.Core.RecalcData(absence.IdEmployees, day);
            }
        }

        // Reloads the list whether or not the add succeeded, so the grid shows what is stored.
        LoadInitData();
    }

    protected void ASPxButtonRefresh_Click(object sender, EventArgs e)
    {
        LoadInitData();
    }

    protected void ASPxButtonJustify_Click(object sender, EventArgs e)
    {
        try
        {
            // OfType keeps only Guid key values from the selected rows; any other value is
            // dropped.
            var selectedIds = ASPxGridView1.GetSelectedFieldValues(nameof(AbsenceWithReasonDto.IdAbsences))
                .OfType<Guid>()
                .ToList();

            if (selectedIds.Count == 0)
            {
                ShowAlertBox(Resources.Localization.Resx.PleaseSelectAtLeastOneLine, "Warning");
                return;
            }

            // Each selected row is checked on its own, and a warning for one row does not stop the
            // loop. Ids not present in PanelAbsenceDtoList are skipped without a message.
            foreach (var id in selectedIds)
            {
                var absence = PanelAbsenceDtoList.FirstOrDefault(x => x.IdAbsences == id);
                if (absence != null)
                {
                    // Only absences of more than 4 hours count as full days: 8 hours passes, while
                    // exactly 4 gets the CanOnlyConvertFulldayAbsences warning.
                    if (absence.Absence.Hours > 4)
                    {
                        // Uses the vacation summary for the year the absence starts; when no
                        // summary is returned, the row is skipped without a message.
                        var vacation = Core.GetVacationResumeDto(absence.IdEmployee, absence.StartDate.Year);
                        if (vacation != null)
                        {
                            // Available days are Total + Older − Used, and at least one is needed.
                            // For example, 22 + 2 − 23 = 1 passes, while 22 + 0 − 22 = 0 gets the
                            // warning.
                            if (vacation.Total + vacation.Older - vacation.Used >= 1)
                            {
                                // The absence is deleted first; the vacation record and its
                                // tracking request are created only after the delete succeeds.
                                var deleteAbsence = TimeTrackLogic.Logic.CrudService.Delete<AbsenceDto>(id);

                                if (deleteAbsence)
                                {
                                    // Absences with a system-fault reason, or set by software,
                                    // also mark the day's work resume as having its system
                                    // absences deleted.
                                    if (absence.IdReasons.IsSystemFault() || absence.Absence.SetBySoftware)
                                    {
                                        TimeTrackLogic.Logic.Core.SetWorkResumeSystemAbsencesDeleted(absence.IdEmployee, EmployeeTreatmentViewModelSelected.Date);
                                    }

                                    // Reports the removed absence with its approval state and the
                                    // current user's employee id.
                                    TimeTrackLogic.Logic.Core.CheckTrackingRequests(absence.IdAbsences, "absences", absence.IdEmployee, absence.Absence.Approved, true, EmployeeDetails.Employee.IdEmployees);

                                    TimeTrackLogic.Logic.Core.RecalcEmployeeContingentValues(absence.IdEmployee, EmployeeTreatmentViewModelSelected.Date, absence.IdReasons);

                                    // A one-day vacation on the selected date, running from the
                                    // start of that date to GetEndDay of it.
                                    VacationDto vacationDto = new VacationDto()
                                    {
                                        IdEmployees = absence.IdEmployee,
                                        DateOfProccess = EmployeeTreatmentViewModelSelected.Date,
                                        StartDate = EmployeeTreatmentViewModelSelected.Date.Date,
                                        EndDate = AppConstants.GetEndDay(EmployeeTreatmentViewModelSelected.Date),
                                        NumberDays = 1
                                    };

                                    if (TimeTrackLogic.Logic.CrudService.Add(vacationDto))
                                    {
                                        TimeTrackLogic.Logic.Core.CheckTrackingRequests(vacationDto.IdVacations, "vacations", vacationDto.IdEmployees, true, false, EmployeeDetails.Employee.IdEmployees);

                                        ShowAlertBox(Resources.Localization.Resx.AbsenceSuccessFullyConverted, "Success");
                                    }
                                }
                                else
                                {
                                    ShowAlertBox(Resources.Localization.Resx.ErrorDeletingAbsence, "Error");
                                }
                            }
                            else
                            {
                                ShowAlertBox(Resources.Localization.Resx.CannotSelectMoreDaysThanTheDaysYouHaveAvailable, "Warning");
                            }
                        }
                    }
                    else
                    {
                        ShowAlertBox(Resources.Localization.Resx.CanOnlyConvertFulldayAbsences, "Warning");
                    }
                }
            }

            // A single day recalculation for the selected employee runs after the loop, even when
            // no row was converted.
            if (TimeTrackLogic.Logic.Parameters.ParametersDto.AutomaticRecalcData)
            {
                TimeTrackLogic.Logic.Core.RecalcData(EmployeeTreatmentViewModelSelected.IdEmployee, EmployeeTreatmentViewModelSelected.Date);
            }

            LoadInitData();
        }
        catch (Exception ex)
        {
            AppLog.Log.Error($"EmployeesTreatmentAbsences (ButtonJustify_Click) -", ex);
        }
    }

    protected void ImageButtonDownload_Command(object sender, CommandEventArgs e)
    {
        // The row's command argument is passed on as a string.
        DownloadAbsences(e.CommandArgument.ToString());
    }

    protected void ASPxGridView1_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
    {
        // Only data rows are handled, and only when the logic and the user's employee details
        // exist.
        if (e.RowType == DevExpress.Web.GridViewRowType.Data &&
            TimeTrackLogic != null && TimeTrackLogic.Logic != null && TimeTrackLogic.Logic.EmployeeDetails != null)
        {
            var cellTemplate = ASPxGridView1.FindRowCellTemplateControl(e.VisibleIndex, ASPxGridView1.Columns["Download"] as GridViewDataColumn, "ImageButtonDownload") as ImageButton;

            if (cellTemplate != null)
            {
                // The download button is shown only when the row's JustificationsCount converts to
                // a value above zero.
                var count = e.GetValue("JustificationsCount").GetInt();

                cellTemplate.Visible = count > 0;
            }
        }
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        // Cancelling first stops the grid from deleting on its own. The delete goes through
        // CrudService, and the outcome reaches the client through the cpAlertIcon and
        // cpAlertMessage properties.
        e.Cancel = true;

        // A key that does not parse as a Guid, or a row missing from the cached list, leaves the
        // data unchanged and sends no alert.
        if (Guid.TryParse(e.Keys["IdAbsences"].ToString(), out Guid id))
        {
            var absence = PanelAbsenceDtoList.FirstOrDefault(x => x.IdAbsences == id);
            if (absence != null)
            {
                var deleteAbsence = TimeTrackLogic.Logic.CrudService.Delete<AbsenceDto>(id);

                if (deleteAbsence)
                {
                    TimeTrackLogic.Logic.CrudService.Delete<AbsenceDto>(id);

                    if (absence.IdReasons.IsSystemFault() || absence.Absence.SetBySoftware)
                    {
                        TimeTrackLogic.Logic.Core.SetWorkResumeSystemAbsencesDeleted(absence.IdEmployee,
                            EmployeeTreatmentViewModelSelected.WorkResume.Date);
                    }

                    TimeTrackLogic.Logic.Core.RecalcEmployeeContingentValues(absence.IdEmployee, EmployeeTreatmentViewModelSelected.WorkResume.Date, absence.IdReasons);

                    ASPxGridView1.JSProperties["cpAlertIcon"] = "s";
                    ASPxGridView1.JSProperties["cpAlertMessage"] = Resources.Localization.Resx.AbsenceHasBeenDeletedSuccessfully;

                    TimeTrackLogic.Logic.Core.CheckTrackingRequests(id, "absences", absence.IdEmployee, true, true, EmployeeDetails.Employee.IdEmployees);

                    // Unlike the other handlers, this recalculation also requires that the current
                    // user's role is not admin.
                    if (TimeTrackLogic.Logic.Parameters.ParametersDto.AutomaticRecalcData
                        && !TimeTrackLogic.Logic.EmployeeDetails.Role.IsAdmin)
                    {
                        TimeTrackLogic.Logic.Core.RecalcData(new List<Guid>() { absence.IdEmployee }, EmployeeTreatmentViewModelSelected.WorkResume.Date);
                    }

                    LoadInitData();
                }
                else
                {
                    ASPxGridView1.JSProperties["cpAlertIcon"] = "w";
                    ASPxGridView1.JSProperties["cpAlertMessage"] = Resources.Localization.Resx.ErrorDeletingAbsence;
                }
            }
        }
    }

    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        // A direct cast, so the grid key must hold a Guid.
        Guid id = (Guid)e.Keys["IdAbsences"];
        var absence = PanelAbsenceDtoList.FirstOrDefault(x => x.IdAbsences == id);
        // Only the reason is saved from the edit. A new value that is missing, cannot be parsed,
        // is not in the reasons table, or equals the current reason leaves the absence untouched.
        if (absence != null && e.NewValues["IdReasons"] is not null && Guid.TryParse(e.NewValues["IdReasons"].ToString(), out Guid idReasons))
        {
            var currentReason = AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == idReasons);

            if (currentReason != null && absence.Absence.Reason != idReasons)
            {
                // Appends a Portuguese note to the existing comments with the current time, the
                // editor's name, and the old and new reason names; no separator is added before
                // it.
                absence.Absence.Comments += $"Alterada em {DateTimeHelper.DateTimeNowToString()}, por {EmployeeDetails.Employee.Name}, de {absence.ReasonName} para {currentReason.Name}.";
                absence.Absence.Reason = idReasons;

                TimeTrackLogic.Logic.CrudService.Update(absence.Absence);

                if (TimeTrackLogic.Logic.Parameters.ParametersDto.AutomaticRecalcData)
                {
                    TimeTrackLogic.Logic.Core.RecalcData(absence.Absence.IdEmployees, EmployeeTreatmentViewModelSelected.WorkResume.Date);
                }
            }
        }

        // The edit is always cancelled and closed so the grid never applies NewValues itself; the
        // reload then shows the stored state.
        e.Cancel = true;
        ASPxGridView1.CancelEdit();

        LoadInitData();
    }

    protected void ASPxGridView1_CustomButtonCallback(object sender, ASPxGridViewCustomButtonCallbackEventArgs e)
    {
        if (e.ButtonID == "processOnServerSeeButton")
        {
            // The row's id is read by its visible index and looked up in the cached list;
            // cpShowPanel is set only when a match is found, and the client uses it to open the
            // panel.
            Guid id = Conversions.GetGuid(ASPxGridView1.GetRowValues(e.VisibleIndex, nameof(AbsenceWithReasonDto.IdAbsences)));
            PanelAbsenceAbsenceSelected = PanelAbsenceDtoList.FirstOrDefault(x => x.IdAbsences == id);

            if (PanelAbsenceAbsenceSelected != null)
            {
                ASPxGridView1.JSProperties["cpShowPanel"] = "true";
            }
        }
    }
}
