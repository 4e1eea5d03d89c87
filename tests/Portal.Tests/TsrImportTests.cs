using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using DevExpress.Web;
using time.track_portal.ImportExport;
using track.application.Services;
using track.domain;
using track.domain.Entities;
using track.resources.Resources.Localization;
using Xunit;

// The TSR import page, built from its markup (the licence refuses it), then its handlers called on the XML files here.
public class TsrImportTests
{
    /// <summary>
    /// These are static, so each AppDomain has its own values; both are read only inside Run
    /// bodies.
    /// </summary>
    private static readonly Guid Employee = Guid.NewGuid(), OwnProfile = Guid.NewGuid();

    // Clears the TSR tables, puts employee 101 on the profile from that day, and opens the page.
    private static BasePageExtended Open(Guid profile, DateTime from)
    {
        // Employee 101 is the number the roster matches. Only the default profile survives, and
        // the profile link runs from the given day to 2100.
        PortalHost.Db.Execute("TRUNCATE scheduleBreaks, breaks, profileMonthSchedules, monthSchedules, employeeProfiles, schedules, systemAudit;" +
            " DELETE FROM employees WHERE number = 101; DELETE FROM profiles WHERE idProfile <> @p0; INSERT INTO profiles VALUES (@p1, 'Own');" +
            " INSERT INTO employees (idEmployees, number, name, idProfile, idDepartment) VALUES (@p2, 101, 'Ana', @p3, @p6);" +
            " INSERT INTO employeeProfiles VALUES (@p4, @p2, @p3, @p5, '2100-01-01')",
            AppIdentifiers.idProfile, OwnProfile, Employee, profile, Guid.NewGuid(), from, AppIdentifiers.idDepartment);
        PortalHost.SignIn("system");
        var page = PortalHost.Request("time/track_portal/ImportExport/TSRImport.aspx");
        // The licence refuses the request, so the initial data and the temp path are set up by
        // calling the page's methods directly.
        Assert.Equal(403, page.Response.StatusCode);
        typeof(TSRImport).GetMethod("LoadInitialData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
        page.UpdateTempPath();
        return page;
    }

    // Uploads a file here through the page's handler, as the upload control does, then previews it.
    private static void Preview(BasePageExtended page, string upload, string file, string consult)
    {
        // AppDomainAppPath is the Portal folder; the XML files are read from the test sources
        // beside it.
        var data = new MemoryStream(File.ReadAllBytes(HttpRuntime.AppDomainAppPath + "../tests/Portal.Tests/" + file));
        // These types have no public constructor, so the arguments must match the first non-public
        // one in order.
        PortalHost.Invoke(page, upload, page, New<FileUploadCompleteEventArgs>(New<UploadedFile>(New<HttpPostedFile>(file, "text/xml", data, 0L, data.Length))));
        Click(page, consult);
    }

    /// <summary>
    /// Takes the first non-public constructor the runtime reports, so a type with several depends
    /// on that order.
    /// </summary>
    private static object New<T>(params object[] args) => typeof(T).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0].Invoke(args);

    private static void Click(BasePageExtended page, string handler) => PortalHost.Invoke(page, handler, page, EventArgs.Empty);

    private static void PreviewPlans(BasePageExtended page, string file) => Preview(page, "ASPxUploadControl1_FileUploadComplete", file, "ASPxButtonConsult1_Click");

    private static void PreviewRoster(BasePageExtended page) => Preview(page, "UploadControl_FileUploadComplete", "tsr_roster.xml", "ASPxButtonConsult_Click");

    private static void RemoveFirstRow(BasePageExtended page, string grid, string button)
    {
        // The remove handlers act on the focused row.
        PortalHost.Get<ASPxGridView>(page, grid).FocusedRowIndex = 0;
        Click(page, button);
    }

    private static Guid Schedule(CrudService crud, string name) => crud.GetByColumn<ScheduleDto>(name, "Name").Single().IdSchedules;

    [Fact]
    public void DailyPlans()
    {
        PortalHost.Run(() =>
        {
            var page = Open(AppIdentifiers.idProfile, DateTime.Today);
            PreviewPlans(page, "tsr_plans.xml");
            // The first M record wins; F, all midnight, is left out.
            Assert.Equal(new[] { "M 08:00", "N 22:00" }, page.dtExcel5.Rows.Cast<DataRow>().Select(r => r["name"] + " " + ((DateTime)r["h1"]).ToString("HH:mm")));
            Click(page, "ButtonImport_Click");
            // A second import must add no duplicates, since Schedule and the break check use
            // Single.
            Click(page, "ButtonImport_Click");
            Assert.Equal("Success: " + Resx.DataAddedSuccessfully, page.Alerts.Last());
            // Both plans written by one import appear in a single audit message.
            Assert.Equal("Import of daily plans: M ; N ; ", PortalHost.Db.Scalar("SELECT messageEN FROM systemAudit WHERE idSystemAuditType = @p0 LIMIT 1", AppIdentifiers.idSystemAuditTypeAction));

            var crud = page.TimeTrackLogic.Logic.CrudService;
            ScheduleDto m = crud.Get<ScheduleDto>(Schedule(crud, "M")), n = crud.Get<ScheduleDto>(Schedule(crud, "N"));
            // N runs over midnight, 22:00 the day before to 06:00: 8 hours; M 08:00-12:00 and 14:00-18:00.
            Assert.Equal("08:00 29 22:00 | 08:00 30 18:00", $"{n.MinWorkHours:HH:mm} {n.EntryHour:dd HH:mm} | {m.MinWorkHours:HH:mm} {m.ExitHour:dd HH:mm}");
            // Imported twice, M keeps one break, 12:00 to 14:00; N has none.
            BreakDto lunch = crud.GetByColumn<BreakDto>(m.IdSchedules, "IdSchedules").Single();
            Assert.Equal(new[] { 12, 14 }, new[] { lunch.EntryHour.Hour, lunch.ExitHour.Hour });
            Assert.Empty(crud.GetByColumn<BreakDto>(n.IdSchedules, "IdSchedules"));

            RemoveFirstRow(page, "ASPxGridView1", "ASPxButton9_Click");
            Assert.Equal("N", page.dtExcel5.Rows.Cast<DataRow>().Single()["name"]);
            // Removing a previewed plan is audited as a delete.
            Assert.Equal("Daily plan M", PortalHost.Db.Scalar("SELECT messageEN FROM systemAudit WHERE idSystemAuditType = @p0", AppIdentifiers.idSystemAuditTypeDelete));
            // The roster has no Chorários record: the error, the import disabled, and an import refused.
            PreviewPlans(page, "tsr_roster.xml");
            Assert.Equal("Error: " + Resx.TheXmlFileContainsNoInformationAboutWorkPlans, page.Alerts.Last());
            // ASPxButton1 is the import button.
            Assert.False(PortalHost.Get<ASPxButton>(page, "ASPxButton1").Enabled);
            Click(page, "ButtonImport_Click");
            Assert.Equal("Error: " + Resx.ThereAreNoPlansToImportDiariesPleaseViewTheFirst, page.Alerts.Last());
        });
    }

    [Fact]
    public void ARefusedImportPostbackWritesNothing()
    {
        PortalHost.Run(() =>
        {
            // Plans previewed in the session, then the import button posted to the page that the licence refuses.
            PreviewPlans(Open(AppIdentifiers.idProfile, DateTime.Today), "tsr_plans.xml");
            // Same session and same page as Open, so this postback carries the hidden fields that
            // Open rendered.
            var page = PortalHost.Request("time/track_portal/ImportExport/TSRImport.aspx", form: "__EVENTTARGET=&ctl00$MainContent$ASPxButton1=Import");
            Assert.Equal(403, page.Response.StatusCode);
            Assert.Empty(page.TimeTrackLogic.Logic.CrudService.GetByColumn<ScheduleDto>("M", "Name"));
        });
    }

    [Theory, InlineData(false), InlineData(true)]
    public void WorkPlansGiveAnEmployeeOnTheDefaultProfileOrWithNoneTodayTheirOwn(bool noProfileToday)
    {
        PortalHost.Run(noProfileToday, none =>
        {
            // The default profile's record covers the imported February, or the employee's own one only starts tomorrow:
            // the month goes to the profile the import gives.
            var page = none ? Open(OwnProfile, DateTime.Today.AddDays(1)) : Open(AppIdentifiers.idProfile, new DateTime(2020, 1, 1));
            PreviewPlans(page, "tsr_plans.xml");
            Click(page, "ButtonImport_Click");
            var crud = page.TimeTrackLogic.Logic.CrudService;
            Guid m = Schedule(crud, "M"), n = Schedule(crud, "N");
            PreviewRoster(page);
            // Roster order: the unknown 999 first, then employee 101 on M and on N.
            Assert.Equal(new[] { "999 " + Resx.NotFoundF + " " + m, "101 Ana " + m, "101 Ana " + n },
                page.dtExcel6.Rows.Cast<DataRow>().Select(r => r["employee"] + " " + r["emplName"] + " " + r["idSchedule"]));

            Click(page, "ASPxButton2_Click");
            // Employee 999 blocks the import until its row is removed.
            Assert.Equal("Error: " + Resx.ThereAreNotAddedToTheEmployeeApplicationAddThemOrElemineThemFromTheList, page.Alerts.Last());
            RemoveFirstRow(page, "ASPxGridView2", "ASPxButton3_Click");
            Click(page, "ASPxButton2_Click");
            Assert.Equal("Success: " + Resx.DataAddedSuccessfully, page.Alerts.Last());
            // A second import must not add a profile or a month, since the checks below use
            // Single.
            Click(page, "ASPxButton2_Click");

            Guid profile = crud.Get<EmployeeDto>(Employee).IdProfile.Value;
            // The created profile is named after the employee number.
            Assert.Equal(profile, crud.GetByColumn<ProfileDto>("101", "Name").Single().IdProfile);
            Assert.Empty(crud.GetByColumn<ProfileMonthScheduleDto>(AppIdentifiers.idProfile, "IdProfile"));
            ProfileMonthScheduleDto link = crud.GetByColumn<ProfileMonthScheduleDto>(profile, "IdProfile").Single();
            Assert.Equal(new[] { 2026, 2 }, new[] { link.Year, link.Month });
            MonthScheduleDto month = crud.Get<MonthScheduleDto>(link.IdMonthSchedules);
            // February's day 1 is M and day 2 is N; an unassigned day stays empty.
            Assert.Equal(new[] { m, n, Guid.Empty }, new[] { month.Day1, month.Day2, month.Day28 });
        });
    }

    [Fact]
    public void WorkPlansStopOnAnUnknownPlanAndOverwriteTheMonth()
    {
        PortalHost.Run(() =>
        {
            // The own profile covers every date from 1900, so the month is linked to it.
            var page = Open(OwnProfile, new DateTime(1900, 1, 1));
            Guid monthId = Guid.NewGuid();
            // A February already holding a plan on day 5, which the import must replace.
            PortalHost.Db.Execute("INSERT INTO monthSchedules (idMonthSchedules, day5) VALUES (@p0, @p1); INSERT INTO profileMonthSchedules VALUES (@p2, @p3, 2026, 2, @p0)",
                monthId, Guid.NewGuid(), Guid.NewGuid(), OwnProfile);
            var crud = page.TimeTrackLogic.Logic.CrudService;

            // No daily plans yet: the plan M is unknown and nothing is written.
            PreviewRoster(page);
            // Removes the unknown employee 999, so only the missing plan can stop the import.
            RemoveFirstRow(page, "ASPxGridView2", "ASPxButton3_Click");
            Click(page, "ASPxButton2_Click");
            Assert.Equal("Error: " + Resx.TheDailyPlanWithTheName + " M " + Resx.OtFoundPleaseAddIt, page.Alerts.Last());
            // Day 5 is unchanged, so nothing was written.
            Assert.NotEqual(Guid.Empty, crud.Get<MonthScheduleDto>(monthId).Day5);

            PreviewPlans(page, "tsr_plans.xml");
            Click(page, "ButtonImport_Click");
            PreviewRoster(page);
            RemoveFirstRow(page, "ASPxGridView2", "ASPxButton3_Click");
            Click(page, "ASPxButton2_Click");
            // The existing month row is reused, not replaced.
            Assert.Equal(monthId, crud.GetByColumn<ProfileMonthScheduleDto>(OwnProfile, "IdProfile").Single().IdMonthSchedules);
            MonthScheduleDto month = crud.Get<MonthScheduleDto>(monthId);
            // Day 5 is cleared: the month is overwritten, not merged.
            Assert.Equal(new[] { Schedule(crud, "M"), Schedule(crud, "N"), Guid.Empty }, new[] { month.Day1, month.Day2, month.Day5 });
        });
    }
}
