/*
 * Imports two kinds of XML exports into the time-tracking data. Daily plans become schedules, with
 * an optional lunch break. Per-employee daily plan assignments become a profile's month schedule.
 * Each kind takes three requests: an upload handler saves the file under tempPath and keeps its
 * path in session, a consult click parses that file into dtExcel5 or dtExcel6 and binds a preview
 * grid, and an import click writes the previewed rows through CrudService. Page_Load rebinds both
 * grids from those tables on every postback and callback. Assignments name their plan, so that
 * plan must already exist as a schedule when the assignments file is consulted.
 */
using DevExpress.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using track.application.Helpers;
using track.application.Logic;
using track.domain;
using track.domain.Entities;
using track.domain.Filters;
using track.infrastructure.logging;

namespace time.track_portal.ImportExport
{
    public partial class TSRImport : BasePageExtended
    {
        /// <summary>
        /// Path of the saved assignments file, set by UploadControl_FileUploadComplete and read by
        /// ASPxButtonConsult_Click. It is kept in session because the upload and the consult click
        /// arrive on separate requests. Before any upload it holds whatever GetSessionValue returns
        /// for a missing key, which the consult handler turns into an invalid-file alert if the
        /// reader rejects it.
        /// </summary>
        public string TSRImportFileName
        {
            get { return GetSessionValue<string>("TSRImportFileName"); }
            set { SetSessionValue("TSRImportFileName", value); }
        }

        /// <summary>
        /// Counterpart of TSRImportFileName for the daily plans file:
        /// ASPxUploadControl1_FileUploadComplete writes it and ASPxButtonConsult1_Click reads it.
        /// </summary>
        public string TSRImportFileName1
        {
            get { return GetSessionValue<string>("TSRImportFileName1"); }
            set { SetSessionValue("TSRImportFileName1", value); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Off the cloud, access needs the licence's ModuleExportation flag; on the cloud the
            // flag passed is true. If TimeTrackLogic or fLicence is null, IsCloud counts as false
            // and the licence flag as false. When ValidateUserAccess returns false the request
            // stops here, so neither texts nor grids are set up.
            if (!ValidateUserAccess(null, (!(TimeTrackLogic?.IsCloud() ?? false)) ? (TimeTrackLogic?.fLicence?.ModuleExportation ?? false) : true))
                return;

            // Runs on every request, postbacks and callbacks included, so labels, button texts and
            // grid resources are set on each response.
            loadLanguageResources();

            if (!IsCallback && !IsPostBack)
            {
                // Page AuditAction
                AddViewPageAudit("TsrSoftwareIpssMisericórdias", "");

                // The consult handlers only clear rows from dtExcel5 and dtExcel6 and never
                // recreate them, so the column layout defined here on first load must be present
                // for every later click.
                LoadInitialData();
                // Both upload handlers build their save path from tempPath, so it must be set
                // before any upload completes.
                UpdateTempPath();
            }
            else
            {// DEVEXPRESS SOLUTION TO REPLACE THE INFORMATION INSIDE THE GRID BEFORE PRESSING THE BUTTON TO IMPORT
                // The delete handlers read FocusedRowIndex and row values from these grids, and
                // ASPxButtonConsult_Click and ASPxButtonConsult1_Click bind them only once, so the
                // stored tables are bound again here on each later request.
                if (dtExcel5 != null)
                {
                    ASPxGridView1.Visible = true;
                    ASPxGridView1.DataSource = dtExcel5;
                    ASPxGridView1.DataBind();
                }
                if (dtExcel6 != null)
                {
                    ASPxGridView2.Visible = true;
                    ASPxGridView2.DataSource = dtExcel6;
                    ASPxGridView2.DataBind();
                }
            }
        }

        /// <summary>
        /// Fills the breadcrumb, active menu entries, grid resources, header, labels and the two
        /// Delete and two Import button texts from the localized resources.
        /// </summary>
        private void loadLanguageResources()
        {
            UpdateBreadcrumbText(track.resources.Resources.Localization.Resx.ImportExport, track.resources.Resources.Localization.Resx.TsrSoftwareIpssMisericórdias);
            SetActiveMenuItems("ParentImportExport", "TSRImport");
            ConfigureGridResources(ASPxGridView1);
            ConfigureGridResources(ASPxGridView2);
            PageHeaderLabel.Text = track.resources.Resources.Localization.Resx.TsrSoftwareIpssMisericórdias;
            Label1.Text = track.resources.Resources.Localization.Resx.ImportPlansDaily;
            Label3.Text = track.resources.Resources.Localization.Resx.ImportWorkPlans;

            ASPxButton9.Text = track.resources.Resources.Localization.Resx.Delete;
            ASPxButton3.Text = track.resources.Resources.Localization.Resx.Delete;
            ASPxButton2.Text = track.resources.Resources.Localization.Resx.Import;
            ASPxButton1.Text = track.resources.Resources.Localization.Resx.Import;
        }

        //initial settup for empty gridviews
        private void LoadInitialData()
        {
            // Column order matters: ASPxButtonConsult1_Click calls Rows.Add with positional values
            // (id, name, h1, h2, h3, h4), and ButtonImport_Click reads h1 to h4 as entry, exit,
            // lunch entry and lunch exit.
            dtExcel5 = new DataTable();
            dtExcel5.Columns.Add("id", typeof(Int32));
            dtExcel5.Columns.Add("name", typeof(string));
            dtExcel5.Columns.Add("h1", typeof(DateTime));
            dtExcel5.Columns.Add("h2", typeof(DateTime));
            dtExcel5.Columns.Add("h3", typeof(DateTime));
            dtExcel5.Columns.Add("h4", typeof(DateTime));

            // ASPxButtonConsult_Click adds rows positionally in this order. The employee number is
            // stored as a string, which is why ASPxButton2_Click quotes it in its row filter.
            // idSchedule holds a schedule id as text, or "0" when no schedule matched the plan
            // name.
            dtExcel6 = new DataTable();
            dtExcel6.Columns.Add("id", typeof(Int32));
            dtExcel6.Columns.Add("year", typeof(Int32));
            dtExcel6.Columns.Add("month", typeof(Int32));
            dtExcel6.Columns.Add("day", typeof(Int32));
            dtExcel6.Columns.Add("employee", typeof(string));
            dtExcel6.Columns.Add("emplName", typeof(string));
            dtExcel6.Columns.Add("schedule", typeof(string));
            dtExcel6.Columns.Add("idSchedule", typeof(string));
        }

        //obtains imported Plans
        protected void ButtonImport_Click(object sender, EventArgs e)
        {
            // The daily plans file must have been consulted first. Otherwise the table is empty
            // and nothing is written.
            if (dtExcel5.Rows.Count == 0)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.ThereAreNoPlansToImportDiariesPleaseViewTheFirst, "Error");
                return;
            }

            //Check if any of the plans to import already exist
            bool PlanAlreadyExists = false;
            for (int i = 0; i < dtExcel5.Rows.Count; i++)
            {
                if (TimeTrackLogic.Logic.CrudService.GetByColumn<ScheduleDto>(dtExcel5.Rows[i]["name"].ToString(), "Name").FirstOrDefault() != null)
                {
                    PlanAlreadyExists = true;
                    break;
                }
            }
            // ASPxButtonConsult1_Click keeps only the first row for each plan name, so each name
            // reaches AddSchedule once per import.
            for (int i = 0; i < dtExcel5.Rows.Count; i++)
            {
                string name = dtExcel5.Rows[i]["name"].ToString();
                // Left at default(DateTime). It fills every tolerance window and break field that
                // the import does not set itself.
                DateTime workHour = new DateTime();
                DateTime entryHour = Convert.ToDateTime(dtExcel5.Rows[i]["h1"]);
                DateTime exitHour = Convert.ToDateTime(dtExcel5.Rows[i]["h2"]);
                DateTime lunchEntryHour = Convert.ToDateTime(dtExcel5.Rows[i]["h3"]);
                DateTime lunchExitHour = Convert.ToDateTime(dtExcel5.Rows[i]["h4"]);
                // Midnight of the entry time's day. A field that is exactly this value is treated
                // as empty.
                DateTime date = new DateTime(entryHour.Year, entryHour.Month, entryHour.Day, 0, 0, 0);
                // A row whose four times are all that midnight has no shift and is skipped, though
                // it is still listed in the audit text below.
                if (entryHour == date && exitHour == date && lunchEntryHour == date && lunchExitHour == date)
                {
                    continue;
                }
                // No lunch times means one continuous period from entry to exit, with no break
                // record.
                if (lunchEntryHour == date && lunchExitHour == date)
                {
                    // An entry later than the exit is read as an overnight shift. For example,
                    // entry 22:00 and exit 06:00 on the same date: entry moves back one day, so
                    // exit minus entry is 8 hours instead of minus 16.
                    if (entryHour > exitHour)
                    {
                        entryHour = entryHour.AddDays(-1);
                    }
                    TimeSpan work = exitHour - entryHour;
                    // Only the Hours, Minutes and Seconds parts of the span are kept, stored as a
                    // time of day on 1 January 1800. An 8h30 span becomes 1800-01-01 08:30:00.
                    AddSchedule(name, new DateTime(1800, 1, 01, work.Hours, work.Minutes, work.Seconds), entryHour, exitHour, workHour, workHour, workHour, workHour, false);
                }
                else
                {
                    // Two work periods around a break. The first runs from entryHour to exitHour,
                    // and the second from lunchEntryHour to lunchExitHour, which is the day's
                    // final exit.
                    if (entryHour > exitHour)
                    {
                        entryHour = entryHour.AddDays(-1);
                    }
                    TimeSpan partialWork = exitHour - entryHour;

                    // The second period gets the same overnight correction as the first,
                    // independently.
                    if (lunchEntryHour > lunchExitHour)
                    {
                        lunchEntryHour = lunchEntryHour.AddDays(-1);
                    }
                    TimeSpan partialLunch = lunchExitHour - lunchEntryHour;
                    // For example, 09:00 to 13:00 plus 14:00 to 18:00 gives 4h + 4h = 8h. The hour
                    // between exitHour and lunchEntryHour is the break and is not counted.
                    TimeSpan work = partialWork + partialLunch;

                    // The schedule spans from the first entry to lunchExitHour, the last time of
                    // the day. The break record created below covers the gap in between.
                    string scheduleId = AddSchedule(name, new DateTime(1800, 1, 01, work.Hours, work.Minutes, work.Seconds), entryHour, lunchExitHour, workHour, workHour, workHour, workHour, false);

                    // A re-imported plan keeps no old breaks: every break linked to this schedule
                    // is removed before the new lunch break is added.
                    List<BreakDto> currentScheduleBreaks = TimeTrackLogic.Logic.CrudService.GetByColumn<BreakDto>(Guid.Parse(scheduleId), "IdSchedules").OrderBy(b => b.ExitHour).ToList();

                    if (currentScheduleBreaks != null && currentScheduleBreaks.Count > 0)
                    {
                        // Link rows are removed first, then each break they pointed to, so no link
                        // row is left referring to a deleted break.
                        TimeTrackLogic.Logic.CrudService.DeleteByColumn<ScheduleBreakDto>(Guid.Parse(scheduleId), "IdSchedules");
                        for (int j = 0; j < currentScheduleBreaks.Count; j++)
                        {
                            TimeTrackLogic.Logic.CrudService.Delete<BreakDto>(currentScheduleBreaks[j].IdBreaks);
                        }
                    }
                    // The break runs from the first period's exit (EntryHour) to the second
                    // period's entry (ExitHour). For the 09:00/13:00/14:00/18:00 example that is
                    // 13:00 to 14:00. Duration and all window fields stay at default(DateTime).
                    BreakDto lunchBreak = new BreakDto()
                    {
                        IdSchedules = Guid.Parse(scheduleId),
                        BreakType = AppIdentifiers.idBreakType,
                        Duration = workHour,
                        EntryHour = exitHour,
                        ExitHour = lunchEntryHour,
                        StartExitHour = workHour,
                        StopExitHour = workHour,
                        StartEntryHour = workHour,
                        StopEntryHour = workHour,
                        CountToRemoveLunchHour = true,
                        ProccessTimeAndMovs = false
                    };
                    // Added before the link row, because the link reads lunchBreak.IdBreaks after
                    // this Add.
                    TimeTrackLogic.Logic.CrudService.Add<BreakDto>(lunchBreak);

                    TimeTrackLogic.Logic.CrudService.Add<ScheduleBreakDto>(new ScheduleBreakDto() { IdSchedules = Guid.Parse(scheduleId), IdBreaks = lunchBreak.IdBreaks });
                }
            }
            // Every previewed name goes into the audit text, skipped all-midnight rows included,
            // each followed by " ; ".
            string PT_names = "";
            for (int i = 0; i < dtExcel5.Rows.Count; i++)
            {
                PT_names = PT_names + dtExcel5.Rows[i]["name"].ToString() + " ; ";
            }
            string PT_message = string.Format(Shared.Rm_GetString("ImportDailyPlans", "PT"), PT_names);
            string EN_message = string.Format(Shared.Rm_GetString("ImportDailyPlans", "EN"), PT_names);
            string FR_message = string.Format(Shared.Rm_GetString("ImportDailyPlans", "FR"), PT_names);
            string ES_message = string.Format(Shared.Rm_GetString("ImportDailyPlans", "ES"), PT_names);
            // One audit entry per import, with the message in four languages, attributed to the
            // logged-in user with source "Portal".
            TimeTrackLogic.Logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeAction, PT_message, EN_message, FR_message, ES_message, TimeTrackLogic.Logic.EmployeeDetails.User.IdUsers.ToString(), "Portal");
            ShowAlertBox(track.resources.Resources.Localization.Resx.DataAddedSuccessfully, "Success", "");
        }

        /// <summary>
        /// Creates or updates a schedule by name and returns its id as a string, which
        /// ButtonImport_Click parses with Guid.Parse to attach breaks. The existing match is found
        /// by exact Name, first result only. An update path and a create path each write their own
        /// audit entry and then set the same fixed defaults on every field listed.
        /// </summary>
        private string AddSchedule(string scheduleName, DateTime workHours, DateTime entryHour, DateTime exitHour, DateTime startEntryHour, DateTime stopEntryHour, DateTime startExitHour, DateTime stopExitHour, bool isIsento)
        {
            // If several schedules share the name, only the first one returned is updated.
            ScheduleDto existingSchedule = TimeTrackLogic.Logic.CrudService.GetByColumn<ScheduleDto>(scheduleName, "Name").FirstOrDefault();

            if (existingSchedule != null)
            {
                // The update is audited as an update before the record is written, so an audit
                // entry exists even if Get below returns null.
                var idSchedule = existingSchedule.IdSchedules;

                // Audit
                string PT_modifyDailyW = string.Format(Shared.Rm_GetString("ScheduleIntegration", "PT"), "TSR", scheduleName);
                string EN_modifyDailyW = string.Format(Shared.Rm_GetString("ScheduleIntegration", "EN"), "TSR", scheduleName);
                string FR_modifyDailyW = string.Format(Shared.Rm_GetString("ScheduleIntegration", "FR"), "TSR", scheduleName);
                string ES_modifyDailyW = string.Format(Shared.Rm_GetString("ScheduleIntegration", "ES"), "TSR", scheduleName);
                TimeTrackLogic.Logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeUpdate, PT_modifyDailyW, EN_modifyDailyW, FR_modifyDailyW, ES_modifyDailyW, TimeTrackLogic.Logic.EmployeeDetails.User.IdUsers.ToString(), "Portal");

                // Reloaded by id. If that returns null nothing is changed, but the existing id is
                // still returned and the caller goes on to replace its breaks.
                ScheduleDto scheduleUpdate = TimeTrackLogic.Logic.CrudService.Get<ScheduleDto>(idSchedule);
                if (scheduleUpdate != null)
                {
                    // Every listed field is overwritten with the imported times or a fixed
                    // default, so any manual change to these fields on an existing schedule is
                    // lost on re-import.
                    scheduleUpdate.Name = scheduleName;
                    scheduleUpdate.MinWorkHours = workHours;
                    scheduleUpdate.EntryHour = entryHour;
                    scheduleUpdate.ExitHour = exitHour;
                    scheduleUpdate.StartEntryHour = startEntryHour;
                    scheduleUpdate.StopEntryHour = stopEntryHour;
                    scheduleUpdate.StartExitHour = startExitHour;
                    scheduleUpdate.StopExitHour = stopExitHour;
                    scheduleUpdate.Isento = isIsento;
                    scheduleUpdate.Color = "White";
                    scheduleUpdate.MinEmpQuant = 1;
                    scheduleUpdate.MaxEmpQuant = 1;
                    scheduleUpdate.Abbreviation = "";
                    scheduleUpdate.TextColor = "Black";
                    scheduleUpdate.IgnoreBreakHours = false;
                    scheduleUpdate.WeekSchedule = false;
                    scheduleUpdate.MinWeekWorkHours = new DateTime();
                    // These date-based fields take today's date at midnight, so their stored value
                    // depends on the day the import runs.
                    scheduleUpdate.HourToChangeDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    scheduleUpdate.StartPreviousDay = false;
                    scheduleUpdate.Code = "";
                    scheduleUpdate.IsentoBreakTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    scheduleUpdate.Fixed1 = false;
                    scheduleUpdate.FixedStart1 = DateTime.Now.Date;
                    scheduleUpdate.FixedStop1 = DateTime.Now.Date;
                    scheduleUpdate.Fixed2 = false;
                    scheduleUpdate.FixedStart2 = DateTime.Now.Date;
                    scheduleUpdate.FixedStop2 = DateTime.Now.Date;
                    scheduleUpdate.NotDiscountBreakIfWorkLessThan = DateTime.Now.Date;
                    scheduleUpdate.AvailableToAllDepartments = true;
                    scheduleUpdate.Enabled = true;
                    scheduleUpdate.WeeklyComplementaryBreak = false;
                    scheduleUpdate.WeeklyRequiredBreak = false;
                    scheduleUpdate.ToleranceWeekIsento = DateTime.Now.Date;
                    scheduleUpdate.MonthIsento = false;
                    scheduleUpdate.MinMonthWorkHours = DateTime.Now.Date;
                    scheduleUpdate.ToleranceMonthIsento = DateTime.Now.Date;
                    scheduleUpdate.CountAsNightHours = false;

                    TimeTrackLogic.Logic.CrudService.Update<ScheduleDto>(scheduleUpdate);
                }
                // Returned as text because the caller passes it to Guid.Parse.
                return idSchedule.ToString();
            }
            // Audit
            string PT_addScheduleDaily = string.Format(Shared.Rm_GetString("ScheduleIntegration", "PT"), "TSR", scheduleName);
            string EN_addScheduleDaily = string.Format(Shared.Rm_GetString("ScheduleIntegration", "EN"), "TSR", scheduleName);
            string FR_addScheduleDaily = string.Format(Shared.Rm_GetString("ScheduleIntegration", "FR"), "TSR", scheduleName);
            string ES_addScheduleDaily = string.Format(Shared.Rm_GetString("ScheduleIntegration", "ES"), "TSR", scheduleName);
            // A new schedule is audited with the create type, using the same ScheduleIntegration
            // text as the update path.
            TimeTrackLogic.Logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeCreate, PT_addScheduleDaily, EN_addScheduleDaily, FR_addScheduleDaily, ES_addScheduleDaily, TimeTrackLogic.Logic.EmployeeDetails.User.IdUsers.ToString(), "Portal");

            ScheduleDto scheduleToInsert = new ScheduleDto
            {
                Name = scheduleName,
                MinWorkHours = workHours,
                EntryHour = entryHour,
                ExitHour = exitHour,
                StartEntryHour = startEntryHour,
                StopEntryHour = stopEntryHour,
                StartExitHour = startExitHour,
                StopExitHour = stopExitHour,
                Isento = isIsento,
                Color = "White",
                MinEmpQuant = 1,
                MaxEmpQuant = 1,
                Abbreviation = "",
                TextColor = "Black",
                IgnoreBreakHours = false,
                WeekSchedule = false,
                MinWeekWorkHours = new DateTime(),
                HourToChangeDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0),
                StartPreviousDay = false,
                Code = "",
                IsentoBreakTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0),
                Fixed1 = false,
                FixedStart1 = DateTime.Now.Date,
                FixedStop1 = DateTime.Now.Date,
                Fixed2 = false,
                FixedStart2 = DateTime.Now.Date,
                FixedStop2 = DateTime.Now.Date,
                NotDiscountBreakIfWorkLessThan = DateTime.Now.Date,
                AvailableToAllDepartments = true,
                Enabled = true,
                WeeklyComplementaryBreak = false,
                WeeklyRequiredBreak = false,
                ToleranceWeekIsento = DateTime.Now.Date,
                MonthIsento = false,
                MinMonthWorkHours = DateTime.Now.Date,
                ToleranceMonthIsento = DateTime.Now.Date,
                CountAsNightHours = false,
            };
            TimeTrackLogic.Logic.CrudService.Add<ScheduleDto>(scheduleToInsert);

            // The id is read after Add, and the caller uses it to link the lunch break to this
            // schedule.
            return scheduleToInsert.IdSchedules.ToString();
        }

        /// <summary>
        /// Removes the focused row from the daily plans preview grid and audits that removal.
        /// Nothing in the database is deleted.
        /// </summary>
        protected void ASPxButton9_Click(object sender, EventArgs e)
        {
            try
            {
                int visibleIndex = ASPxGridView1.FocusedRowIndex;

                // FocusedRowIndex is -1 when no row is focused, and then nothing happens.
                if (visibleIndex != -1)
                {
                    // The plan name is read before DeleteRow, since the row's values are gone
                    // afterwards.
                    string scheduleValue = ASPxGridView1.GetRowValues(visibleIndex, "name").ToString();

                    ASPxGridView1.DeleteRow(visibleIndex);


                    // Audit
                    string PT_message = string.Format(Shared.Rm_GetString("DailyPlan", "PT") + " {0}", scheduleValue);
                    string EN_message = string.Format(Shared.Rm_GetString("DailyPlan", "EN") + " {0}", scheduleValue);
                    string FR_message = string.Format(Shared.Rm_GetString("DailyPlan", "FR") + " {0}", scheduleValue);
                    string ES_message = string.Format(Shared.Rm_GetString("DailyPlan", "ES") + " {0}", scheduleValue);
                    // The audit message is the DailyPlan text followed by the plan name, in four
                    // languages, with the delete type.
                    TimeTrackLogic.Logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeDelete, PT_message, EN_message, FR_message, ES_message, TimeTrackLogic.Logic.EmployeeDetails.User.IdUsers.ToString(), "Portal");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same as ASPxButton9_Click for the assignments preview grid. The audit names the row's
        /// schedule column, not the employee.
        /// </summary>
        protected void ASPxButton3_Click(object sender, EventArgs e)
        {
            try
            {
                int visibleIndex = ASPxGridView2.FocusedRowIndex;

                if (visibleIndex != -1)
                {
                    string scheduleValue = ASPxGridView2.GetRowValues(visibleIndex, "schedule").ToString();

                    ASPxGridView2.DeleteRow(visibleIndex);

                    // Audit
                    string PT_message = string.Format(Shared.Rm_GetString("DailyPlan", "PT") + " {0}", scheduleValue);
                    string EN_message = string.Format(Shared.Rm_GetString("DailyPlan", "EN") + " {0}", scheduleValue);
                    string FR_message = string.Format(Shared.Rm_GetString("DailyPlan", "FR") + " {0}", scheduleValue);
                    string ES_message = string.Format(Shared.Rm_GetString("DailyPlan", "ES") + " {0}", scheduleValue);
                    TimeTrackLogic.Logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeDelete, PT_message, EN_message, FR_message, ES_message, TimeTrackLogic.Logic.EmployeeDetails.User.IdUsers.ToString(), "Portal");
                }
            }
            catch (Exception ex)
            {

            }
        }

        //obtains imported works
        protected void ASPxButton2_Click(object sender, EventArgs e)
        {
            // The assignments file must have been consulted first.
            if (dtExcel6.Rows.Count == 0)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.ThereAreNoPlansToImportWorkPleaseViewTheFirst, "Error");
                return;
            }
            // Maps each employee number to the subset of dtExcel6 rows for that number. It is
            // filled in the first pass and walked in the second.
            Hashtable employees = new Hashtable();

            //Check that every employee exists and give a profile to those without one
            for (int i = 0; i < dtExcel6.Rows.Count; i++)
            {
                // emplProfile starts at AppIdentifiers.idProfile; it keeps that value when the
                // employee is not found or is only on the Default profile (the employee's own valid
                // record is taken over the Default one), and "-1" marks a found employee with no
                // profile valid today.
                string emplId = "0", emplProfile = AppIdentifiers.idProfile.ToString();
                // The employee column is a string, so it is converted here. A non-numeric value
                // throws and ends the click.
                int emplNr = Convert.ToInt32(dtExcel6.Rows[i]["employee"]);
                // Only an employee number's first row triggers the lookup and profile handling.
                // Later rows for the same number are already in the subset.
                if (!employees.Contains(emplNr))
                {
                    // The value is quoted because the employee column is typed string.
                    employees.Add(emplNr, DataTableHelper.FilterTable(dtExcel6, "employee = '" + emplNr.ToString() + "'"));
                    DataTable employee = TimeTrackLogic.DbMethods.GetEmployeeFromNumber(emplNr, false, false);
                    if (employee != null && employee.Rows.Count > 0)
                    {
                        emplId = employee.Rows[0]["idEmployees"].ToString();
                        EmployeeProfileDto eProfile = TimeTrackLogic.Logic.CrudService.GetByFilters<EmployeeProfileDto>(new[] {
                            CrudFilter.Equal("IdEmployee", Guid.Parse(emplId)),
                            CrudFilter.LessThanOrEqual("DataInit", DateTime.Now),
                            CrudFilter.GreaterThanOrEqual("DataEnd", DateTime.Now)
                        }).OrderBy(p => p.IdProfile == AppIdentifiers.idProfile).FirstOrDefault();
                        emplProfile = eProfile != null ? eProfile.IdProfile.ToString() : "-1";
                    }
                    // An unknown employee number stops the whole import. Profiles already created
                    // for earlier employees in this loop stay in place.
                    if (emplId == "0")
                    {
                        ShowAlertBox(track.resources.Resources.Localization.Resx.ThereAreNotAddedToTheEmployeeApplicationAddThemOrElemineThemFromTheList, "Error");
                        return;
                    }
                    // Employees on the Default profile or without a current one get a new one named
                    // after their number, so schedules are tied to the employee rather than shared.
                    if (emplProfile == AppIdentifiers.idProfile.ToString() || emplProfile == "-1")
                    {
                        // The new profile takes the employee number as its name, with "TSR Import"
                        // as the second argument.
                        emplProfile = TimeTrackLogic.Logic.Core.AddProfileDto(emplNr.ToString(), "TSR Import", "", "", true, true).IdProfile.ToString();
                        if (emplProfile != "1" && emplProfile != "0" && emplProfile != "-1")
                        {
                            int employeeUpdated = -1;

                            // The employee is pointed at the new profile. employeeUpdated records
                            // whether that record was found.
                            EmployeeDto employeeDto = TimeTrackLogic.Logic.CrudService.Get<EmployeeDto>(Guid.Parse(emplId));
                            if (employeeDto != null)
                            {
                                employeeDto.IdProfile = Guid.Parse(emplProfile);

                                TimeTrackLogic.Logic.CrudService.Update<EmployeeDto>(employeeDto);
                                employeeUpdated = 1;
                            }
                            // The validity range from 1900 to 2100 makes this record match the
                            // second pass's lookup for any imported month. Because it is not the
                            // Default profile, the OrderBy there puts it first.
                            TimeTrackLogic.Logic.CrudService.Add<EmployeeProfileDto>(new EmployeeProfileDto()
                            {
                                IdEmployee = Guid.Parse(emplId),
                                IdProfile = Guid.Parse(emplProfile),
                                DataInit = new DateTime(1900, 1, 1),
                                DataEnd = new DateTime(2100, 1, 1)
                            });
                            // When the employee record was missing, the alert is shown only after
                            // the profile link has been added.
                            if (employeeUpdated == -1)
                            {
                                ShowAlertBox(track.resources.Resources.Localization.Resx.ErrorFoundPleaseContactTheAdministrator, "Error");
                                return;
                            }
                        }
                        else
                        {
                            ShowAlertBox(track.resources.Resources.Localization.Resx.ErrorFoundPleaseContactTheAdministrator, "Error");
                            return;
                        }
                    }
                }
            }

            // Second pass: writes one month schedule per employee. It runs only when every
            // employee passed the first pass.
            foreach (int key in employees.Keys)
            {
                // Rows[0] exists here because the first pass returned on any number with no
                // employee.
                string emplId = TimeTrackLogic.DbMethods.GetEmployeeFromNumber(key, false, false).Rows[0]["idEmployees"].ToString();
                DataTable employeeScedules = (DataTable)employees[key];
                // Zero means not fixed yet. The first row that reaches the check below sets them.
                int monthScedule = 0, yearScedule = 0;
                // Days with no imported plan keep the placeholder Guid.Empty from
                // BuildMonthHashTable.
                Hashtable monthDays = BuildMonthHashTable();

                //get SchedulesPerMonth for selected employee
                for (int i = 0; i < employeeScedules.Rows.Count; i++)
                {
                    int emplNr = Convert.ToInt32(employeeScedules.Rows[i]["employee"]);
                    int year = Convert.ToInt32(employeeScedules.Rows[i]["year"]);
                    int month = Convert.ToInt32(employeeScedules.Rows[i]["month"]);
                    int day = Convert.ToInt32(employeeScedules.Rows[i]["day"]);
                    string idSchedule = employeeScedules.Rows[i]["idSchedule"].ToString();

                    // "0" was stored by ASPxButtonConsult_Click when no schedule had this plan
                    // name. The import stops, with month schedules of earlier employees already
                    // written.
                    if (idSchedule == "0")
                    {
                        ShowAlertBox(track.resources.Resources.Localization.Resx.TheDailyPlanWithTheName + " " + employeeScedules.Rows[i]["schedule"].ToString() + " " + track.resources.Resources.Localization.Resx.OtFoundPleaseAddIt, "Error");
                        return;
                    }
                    if (emplNr == key)
                    {
                        // Only one month per employee is imported: the year and month of the first
                        // row. For example, rows for month 3 followed by month 4 write month 3
                        // only, and the month 4 rows are skipped.
                        if (yearScedule == 0)
                            yearScedule = year;
                        else if (yearScedule != year)
                            continue;

                        if (monthScedule == 0)
                            monthScedule = month;
                        else if (monthScedule != month)
                            continue;

                        // Keys are the integers 1 to 31 from BuildMonthHashTable. A second row for
                        // the same day overwrites the first.
                        monthDays[day] = idSchedule;
                    }
                }

                //get Profile for selected employee, its own record over the Default one
                EmployeeProfileDto ePFrom = TimeTrackLogic.Logic.CrudService.GetByFilters<EmployeeProfileDto>(new[] {
                    CrudFilter.Equal("IdEmployee", Guid.Parse(emplId)),
                    CrudFilter.LessThanOrEqual("DataInit", new DateTime(yearScedule, monthScedule, 1)),
                    CrudFilter.GreaterThanOrEqual("DataEnd", new DateTime(yearScedule, monthScedule, 1))
                }).OrderBy(p => p.IdProfile == AppIdentifiers.idProfile).FirstOrDefault();
                // The profile is the one valid on the first day of the target month. "-1" stands
                // for none found.
                var emplPid = ePFrom != null ? ePFrom.IdProfile.ToString() : "-1";

                //get/create MonthSchedules
                string idMonthSchedules = "0";
                // A profile has at most one month schedule per month and year in use here: the
                // first match is updated, or a new one is created below.
                ProfileMonthScheduleDto profileMonthSchedule = TimeTrackLogic.Logic.CrudService.GetByFilters<ProfileMonthScheduleDto>(new[] {
                    CrudFilter.Equal("IdProfile", Guid.Parse(emplPid)),
                    CrudFilter.Equal("Month", monthScedule),
                    CrudFilter.Equal("Year", yearScedule)
                }).FirstOrDefault();
                if (profileMonthSchedule != null)
                {
                    idMonthSchedules = profileMonthSchedule.IdMonthSchedules.ToString();
                    // If the link exists but its month schedule cannot be loaded, nothing is
                    // written for this employee, and no new one is created because
                    // idMonthSchedules is no longer "0".
                    MonthScheduleDto monthSchedules = TimeTrackLogic.Logic.CrudService.Get<MonthScheduleDto>(Guid.Parse(idMonthSchedules));
                    if (monthSchedules != null)
                    {
                        // Every day goes through Guid.Parse; a day with no plan holds the placeholder
                        // Guid.Empty.
                        monthSchedules.Day1 = Guid.Parse(monthDays[1].ToString());
                        monthSchedules.Day2 = Guid.Parse(monthDays[2].ToString());
                        monthSchedules.Day3 = Guid.Parse(monthDays[3].ToString());
                        monthSchedules.Day4 = Guid.Parse(monthDays[4].ToString());
                        monthSchedules.Day5 = Guid.Parse(monthDays[5].ToString());
                        monthSchedules.Day6 = Guid.Parse(monthDays[6].ToString());
                        monthSchedules.Day7 = Guid.Parse(monthDays[7].ToString());
                        monthSchedules.Day8 = Guid.Parse(monthDays[8].ToString());
                        monthSchedules.Day9 = Guid.Parse(monthDays[9].ToString());
                        monthSchedules.Day10 = Guid.Parse(monthDays[10].ToString());
                        monthSchedules.Day11 = Guid.Parse(monthDays[11].ToString());
                        monthSchedules.Day12 = Guid.Parse(monthDays[12].ToString());
                        monthSchedules.Day13 = Guid.Parse(monthDays[13].ToString());
                        monthSchedules.Day14 = Guid.Parse(monthDays[14].ToString());
                        monthSchedules.Day15 = Guid.Parse(monthDays[15].ToString());
                        monthSchedules.Day16 = Guid.Parse(monthDays[16].ToString());
                        monthSchedules.Day17 = Guid.Parse(monthDays[17].ToString());
                        monthSchedules.Day18 = Guid.Parse(monthDays[18].ToString());
                        monthSchedules.Day19 = Guid.Parse(monthDays[19].ToString());
                        monthSchedules.Day20 = Guid.Parse(monthDays[20].ToString());
                        monthSchedules.Day21 = Guid.Parse(monthDays[21].ToString());
                        monthSchedules.Day22 = Guid.Parse(monthDays[22].ToString());
                        monthSchedules.Day23 = Guid.Parse(monthDays[23].ToString());
                        monthSchedules.Day24 = Guid.Parse(monthDays[24].ToString());
                        monthSchedules.Day25 = Guid.Parse(monthDays[25].ToString());
                        monthSchedules.Day26 = Guid.Parse(monthDays[26].ToString());
                        monthSchedules.Day27 = Guid.Parse(monthDays[27].ToString());
                        monthSchedules.Day28 = Guid.Parse(monthDays[28].ToString());
                        monthSchedules.Day29 = Guid.Parse(monthDays[29].ToString());
                        monthSchedules.Day30 = Guid.Parse(monthDays[30].ToString());
                        monthSchedules.Day31 = Guid.Parse(monthDays[31].ToString());

                        // All 31 days are replaced, so any day the import does not mention is
                        // reset to the placeholder, clearing an earlier plan for that day. Days 29
                        // to 31 are written even for shorter months.
                        TimeTrackLogic.Logic.CrudService.Update<MonthScheduleDto>(monthSchedules);
                    }
                }
                if (idMonthSchedules == "0")
                {
                    // A new month schedule gets the same 31 values as the update path.
                    MonthScheduleDto monthSchedules = new MonthScheduleDto() { Day1 = Guid.Parse(monthDays[1].ToString()), Day2 = Guid.Parse(monthDays[2].ToString()), Day3 = Guid.Parse(monthDays[3].ToString()), Day4 = Guid.Parse(monthDays[4].ToString()), Day5 = Guid.Parse(monthDays[5].ToString()), Day6 = Guid.Parse(monthDays[6].ToString()), Day7 = Guid.Parse(monthDays[7].ToString()), Day8 = Guid.Parse(monthDays[8].ToString()), Day9 = Guid.Parse(monthDays[9].ToString()), Day10 = Guid.Parse(monthDays[10].ToString()), Day11 = Guid.Parse(monthDays[11].ToString()), Day12 = Guid.Parse(monthDays[12].ToString()), Day13 = Guid.Parse(monthDays[13].ToString()), Day14 = Guid.Parse(monthDays[14].ToString()), Day15 = Guid.Parse(monthDays[15].ToString()), Day16 = Guid.Parse(monthDays[16].ToString()), Day17 = Guid.Parse(monthDays[17].ToString()), Day18 = Guid.Parse(monthDays[18].ToString()), Day19 = Guid.Parse(monthDays[19].ToString()), Day20 = Guid.Parse(monthDays[20].ToString()), Day21 = Guid.Parse(monthDays[21].ToString()), Day22 = Guid.Parse(monthDays[22].ToString()), Day23 = Guid.Parse(monthDays[23].ToString()), Day24 = Guid.Parse(monthDays[24].ToString()), Day25 = Guid.Parse(monthDays[25].ToString()), Day26 = Guid.Parse(monthDays[26].ToString()), Day27 = Guid.Parse(monthDays[27].ToString()), Day28 = Guid.Parse(monthDays[28].ToString()), Day29 = Guid.Parse(monthDays[29].ToString()), Day30 = Guid.Parse(monthDays[30].ToString()), Day31 = Guid.Parse(monthDays[31].ToString()) };
                    TimeTrackLogic.Logic.CrudService.Add<MonthScheduleDto>(monthSchedules);
                    // The id is read after Add and then checked before any link row is created.
                    idMonthSchedules = monthSchedules.IdMonthSchedules.ToString();
                    if (idMonthSchedules == "0" || idMonthSchedules == "-1")
                    {
                        ShowAlertBox(track.resources.Resources.Localization.Resx.ErrorInsertingDataInTheDatabasePleaseContactTheAdministrator, "Error");
                        return;
                    }
                    // The link row ties the new month schedule to the profile for this month and
                    // year, so the lookup above finds it on a later import.
                    TimeTrackLogic.Logic.CrudService.Add<ProfileMonthScheduleDto>(new ProfileMonthScheduleDto()
                    {
                        Year = yearScedule,
                        Month = monthScedule,
                        IdProfile = Guid.Parse(emplPid),
                        IdMonthSchedules = Guid.Parse(idMonthSchedules)
                    });
                }
            }
            // The audit lists the employee number once per previewed row, so a number repeats for
            // each day it appears.
            string PT_names = "";
            for (int i = 0; i < dtExcel6.Rows.Count; i++)
            {
                PT_names = PT_names + dtExcel6.Rows[i]["employee"].ToString() + " ; ";
            }
            string PT_message = string.Format(Shared.Rm_GetString("ImportDailyWorks", "PT"), PT_names);
            string EN_message = string.Format(Shared.Rm_GetString("ImportDailyWorks", "EN"), PT_names);
            string FR_message = string.Format(Shared.Rm_GetString("ImportDailyWorks", "FR"), PT_names);
            string ES_message = string.Format(Shared.Rm_GetString("ImportDailyWorks", "ES"), PT_names);
            TimeTrackLogic.Logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeAction, PT_message, EN_message, FR_message, ES_message, TimeTrackLogic.Logic.EmployeeDetails.User.IdUsers.ToString(), "Portal");
            ShowAlertBox(track.resources.Resources.Localization.Resx.DataAddedSuccessfully, "Success", "");
        }

        /// <summary>
        /// Builds the key set used by ASPxButton2_Click: integer days 1 to 31, each set to
        /// Guid.Empty. Guid.Empty survives the ToString and Guid.Parse round trip used when the
        /// days are written.
        /// </summary>
        private Hashtable BuildMonthHashTable()
        {
            Hashtable _monthDayHash = new Hashtable();
            for (int i = 1; i < 32; i++)
            {
                _monthDayHash.Add(i, Guid.Empty);
            }
            return _monthDayHash;
        }

        protected void UploadControl_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
        {
            // Path.GetFileName drops any client-side folders. A later upload with the same file
            // name writes to the same path under tempPath.
            TSRImportFileName = tempPath + "\\" + System.IO.Path.GetFileName(e.UploadedFile.FileName);
            e.UploadedFile.SaveAs(TSRImportFileName);
        }

        protected void ASPxUploadControl1_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
        {
            TSRImportFileName1 = tempPath + "\\" + System.IO.Path.GetFileName(e.UploadedFile.FileName);
            e.UploadedFile.SaveAs(TSRImportFileName1);
            // Label1 is made visible once the daily plans file is saved.
            Label1.Visible = true;
        }
        /// <summary>
        /// Parses the uploaded assignments file into dtExcel6 and shows it in ASPxGridView2 for
        /// review before ASPxButton2_Click imports it. Each Consulta2 element yields one row of
        /// year, month, day, employee number, plan name and four times. The employee name and
        /// schedule id are looked up now, so the import can reject unknown plans.
        /// </summary>
        protected void ASPxButtonConsult_Click(object sender, EventArgs e)
        {
            XmlTextReader reader;
            try
            {
                // XmlTextReader throws ArgumentNullException for a null path, which covers a click
                // made before any upload.
                reader = new XmlTextReader(TSRImportFileName);
            }
            catch (ArgumentNullException ex)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheSelectedFileIsInvalidPleaseSelectAnother, "Error");
                return;
            }
            catch (ArgumentException ex)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheSelectedFileIsInvalidPleaseSelectAnother, "Error");
                return;
            }
            // DTDs are ignored and no external resource is resolved while reading the file.
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            // Preview row id. It is incremented for every complete record, including ones later
            // filtered out, so ids can have gaps.
            int id = 0;
            // Rows are cleared, not the table, so each consult replaces the previous preview while
            // keeping the column layout.
            dtExcel6.Rows.Clear();
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        try
                        {
                            // The walk expects the children in a fixed order (Ano, Mês, Dia, then
                            // CódigoFunc, CódigoSectTurno, Expr1 to Expr4), each followed by one
                            // non-element node. Any other layout fails a name check and the record
                            // is dropped without a message.
                            if (reader.Name == "Consulta2")
                            {
                                // The first Read leaves the Consulta2 start tag and the second
                                // reaches its first child. This assumes a single node, such as
                                // indentation whitespace, lies between them.
                                reader.Read();
                                reader.Read();
                                if (reader.Name == "Ano")
                                {
                                    // ReadElementContentAsInt consumes the whole element and
                                    // leaves the reader on the following node, which is why a
                                    // single Read is enough to reach the next element.
                                    int year = reader.ReadElementContentAsInt();
                                    int month = 0;
                                    int day = 0;
                                    int idEmpl = 0;
                                    string cod = string.Empty;

                                    reader.Read();
                                    if (reader.Name == "Mês")
                                    {
                                        month = reader.ReadElementContentAsInt();
                                        reader.Read();
                                        if (reader.Name == "Dia")
                                        {
                                            day = reader.ReadElementContentAsInt();
                                            reader.Read();
                                            // This fixed count of five reads steps over whatever
                                            // nodes lie between Dia and CódigoFunc. A file with a
                                            // different structure there loses every record.
                                            reader.Read();
                                            reader.Read();
                                            reader.Read();
                                            reader.Read();
                                            if (reader.Name == "CódigoFunc")
                                            {
                                                idEmpl = reader.ReadElementContentAsInt();
                                                reader.Read();
                                                if (reader.Name == "CódigoSectTurno")
                                                {
                                                    cod = reader.ReadElementContentAsString();
                                                    DateTime h1 = new DateTime(), h2 = new DateTime(), h3 = new DateTime(), h4 = new DateTime(), temp = new DateTime();
                                                    reader.Read();
                                                    if (reader.Name == "Expr1")
                                                    {
                                                        h1 = reader.ReadElementContentAsDateTime();
                                                        reader.Read();
                                                        if (reader.Name == "Expr2")
                                                        {
                                                            h2 = reader.ReadElementContentAsDateTime();
                                                            reader.Read();
                                                            if (reader.Name == "Expr3")
                                                            {
                                                                h3 = reader.ReadElementContentAsDateTime();
                                                                reader.Read();
                                                                if (reader.Name == "Expr4")
                                                                {
                                                                    h4 = reader.ReadElementContentAsDateTime();
                                                                    id++;
                                                                    // An unknown employee number still produces a row,
                                                                    // shown with the NotFoundF text. ASPxButton2_Click
                                                                    // then rejects it.
                                                                    string name = track.resources.Resources.Localization.Resx.NotFoundF;
                                                                    string idScheduleMonth = "0";

                                                                    DataTable employee = TimeTrackLogic.DbMethods.GetEmployeeFromNumber(idEmpl, false, false);
                                                                    if (employee != null && employee.Rows.Count > 0)
                                                                    {
                                                                        name = employee.Rows[0]["name"].ToString();
                                                                    }
                                                                    // The plan name must equal a schedule Name exactly.
                                                                    // With no match, idScheduleMonth stays "0", which
                                                                    // the import rejects.
                                                                    ScheduleDto scheduleQuery = TimeTrackLogic.Logic.CrudService.GetByColumn<ScheduleDto>(cod, "Name").FirstOrDefault();
                                                                    if (scheduleQuery != null)
                                                                    {
                                                                        idScheduleMonth = scheduleQuery.IdSchedules.ToString();
                                                                    }
                                                                    // A record whose four times are all midnight of h4's
                                                                    // day has no shift and is left out of the preview.
                                                                    temp = new DateTime(h4.Year, h4.Month, h4.Day);
                                                                    if (!(h1 == temp && h2 == temp && h3 == temp && h4 == temp))
                                                                        dtExcel6.Rows.Add(id, year, month, day, idEmpl, name, cod, idScheduleMonth);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A value that fails to parse, such as a non-integer Ano, is logged
                            // and only that record is lost. The loop continues with the next
                            // element.
                            AppLog.Log.Error("Integration_TSR - MonthSchedule Error parsing XML.", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed file, or one no longer in the temp folder, fails the read itself.
                AppLog.Log.Error("Integration_TSR - MonthSchedule Error reading XML.", ex);
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheSelectedFileIsInvalidPleaseSelectAnother, "Error");
                return;
            }
            finally
            {
                // Runs on every path, including the return from the catch above, so the file is
                // always released.
                reader.Close();
            }
            // Reached when the file has no Consulta2 records, or all were filtered or failed to
            // parse.
            if (dtExcel6.Rows.Count == 0)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheXmlFileContainsNoInformationAboutWorkPlans, "Error");
                return;
            }

            // The import button is enabled only after a preview with at least one row.
            ASPxButton2.Enabled = true;
            ASPxGridView2.Visible = true;
            ASPxGridView2.DataSource = dtExcel6;
            ASPxGridView2.DataBind();
        }

        /// <summary>
        /// Parses the uploaded daily plans file into dtExcel5 and shows it in ASPxGridView1 for
        /// review before ButtonImport_Click. Each Chorários element yields a plan name and four
        /// times, read in the same fixed-order, one-node-between way as ASPxButtonConsult_Click.
        /// </summary>
        protected void ASPxButtonConsult1_Click(object sender, EventArgs e)
        {
            XmlTextReader reader;
            // Plan names already added to the preview, used to keep one row per name.
            ArrayList schedules = new ArrayList();
            try
            {
                reader = new XmlTextReader(TSRImportFileName1);
            }
            catch (ArgumentNullException ex)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheSelectedFileIsInvalidPleaseSelectAnother, "Error");
                return;
            }
            catch (ArgumentException ex)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheSelectedFileIsInvalidPleaseSelectAnother, "Error");
                return;
            }
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            int id = 0;
            dtExcel5.Rows.Clear();
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        try
                        {
                            // Expected order of children: CódigoSectTurno (the plan name), then
                            // Expr1 to Expr4. Anything else drops the record without a message.
                            if (reader.Name == "Chorários")
                            {
                                reader.Read();
                                reader.Read();
                                if (reader.Name == "CódigoSectTurno")
                                {
                                    string name = reader.ReadElementContentAsString();
                                    DateTime h1 = new DateTime(), h2 = new DateTime(), h3 = new DateTime(), h4 = new DateTime(), temp = new DateTime();
                                    reader.Read();
                                    if (reader.Name == "Expr1")
                                    {
                                        h1 = reader.ReadElementContentAsDateTime();
                                        reader.Read();
                                        if (reader.Name == "Expr2")
                                        {
                                            h2 = reader.ReadElementContentAsDateTime();
                                            reader.Read();
                                            if (reader.Name == "Expr3")
                                            {
                                                h3 = reader.ReadElementContentAsDateTime();
                                                reader.Read();
                                                if (reader.Name == "Expr4")
                                                {
                                                    h4 = reader.ReadElementContentAsDateTime();
                                                    id++;
                                                    temp = new DateTime(h4.Year, h4.Month, h4.Day);
                                                    // All four times at midnight of h4's day means an
                                                    // empty plan, which is not previewed.
                                                    if (!(h1 == temp && h2 == temp && h3 == temp && h4 == temp))
                                                    {
                                                        // Only the first record for each name is kept. If
                                                        // two Chorários share a name, the second's times are
                                                        // ignored even when they differ.
                                                        if (!schedules.Contains(name))
                                                        {
                                                            schedules.Add(name);
                                                            dtExcel5.Rows.Add(id, name, h1, h2, h3, h4);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A value that fails to parse, such as an invalid Expr time, is
                            // logged, and the walk continues with the next element.
                            AppLog.Log.Error("Integration_TSR - Error parsing XML.", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed file, or one no longer in the temp folder, fails the read itself.
                AppLog.Log.Error("Integration_TSR - Error reading XML.", ex);
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheSelectedFileIsInvalidPleaseSelectAnother, "Error");
                return;
            }
            finally
            {
                reader.Close();
            }
            if (dtExcel5.Rows.Count == 0)
            {
                ShowAlertBox(track.resources.Resources.Localization.Resx.TheXmlFileContainsNoInformationAboutWorkPlans, "Error");
                // The import button is disabled so ButtonImport_Click is not offered with an empty
                // preview.
                ASPxButton1.Enabled = false;
                return;
            }

            // Enables import and binds the preview. Page_Load rebinds it from dtExcel5 on later
            // requests.
            ASPxButton1.Enabled = true;
            ASPxGridView1.Visible = true;
            ASPxGridView1.DataSource = dtExcel5;
            ASPxGridView1.DataBind();
        }
    }
}
