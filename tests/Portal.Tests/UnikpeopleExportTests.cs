using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using DevExpress.Web;
using Newtonsoft.Json.Linq;
using time.track_portal.ImportExport;
using track.resources.Resources.Localization;
using Xunit;

/// <summary>The stubs server, started by its README command on port 18086 for these tests.</summary>
public class UnikpeopleStubs : IDisposable
{
    private readonly Process process;

    public UnikpeopleStubs()
    {
        // CodeBase rather than Location keeps the build output folder even when the runner
        // shadow-copies the assembly; five levels up from it is the folder that holds
        // scripts/start-stubs.sh.
        string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), "../../../../.."));
        process = Process.Start(new ProcessStartInfo("bash", "scripts/start-stubs.sh 18086") { WorkingDirectory = root, UseShellExecute = false });
        // Polls up to 600 times at 100 ms, about 60 s, because Records returns null while nothing
        // answers. If the server never comes up, the constructor still returns and the tests fail
        // on their own calls.
        for (int i = 0; i < 600 && UnikpeopleExportTests.Records("assiduity", "") == null; i++) Thread.Sleep(100);
    }

    public void Dispose() => process.Kill();
}

/// <summary>
/// The Unikpeople export page from behind its licence check: the page is requested (the licence refuses it), then
/// its handlers are called as after a load, with the tree's choice posted.
/// </summary>
public class UnikpeopleExportTests : IClassFixture<UnikpeopleStubs>
{
    private const string PagePath = "time/track_portal/ImportExport/UnikpeopleExport.aspx";
    private const string Department = "00000000-0000-0000-0006-000000000001";
    private const string Ana = "00000000-0000-0000-0006-000000000002";
    private const string Rui = "00000000-0000-0000-0006-000000000003";

    // Ana (HR number RH-901): an absence of two days with a meal allowance on each and 2.5 extra hours; Rui (no HR
    // number): a vacation.
    public UnikpeopleExportTests() => PortalHost.Db.Execute(@"DELETE FROM extraHours; DELETE FROM mealAllowances; DELETE FROM absences; DELETE FROM vacations;
        INSERT INTO departments VALUES (@p0, 'U', 'Unik', '00000000-0000-0000-0000-000000000002') ON CONFLICT DO NOTHING;
        INSERT INTO employees (idEmployees, number, rhEmployeeNumber, name, idDepartment) VALUES (@p1, 901, 'RH-901', 'Ana', @p0), (@p2, 902, NULL, 'Rui', @p0) ON CONFLICT DO NOTHING;
        INSERT INTO users (idUsers, login, idEmployee) VALUES (@p1, 'unikpeople', @p1) ON CONFLICT DO NOTHING;
        INSERT INTO absences (idAbsences, idEmployees, reason, startDate, endDate, hours) VALUES (gen_random_uuid(), @p1, '00000000-0000-0000-0003-000000000001', '2026-03-02', '2026-03-03 23:59', 16);
        INSERT INTO mealAllowances VALUES (gen_random_uuid(), @p1, '2026-03-02', 1), (gen_random_uuid(), @p1, '2026-03-03', 1);
        INSERT INTO vacations (idVacations, idEmployees, startDate, endDate) VALUES (gen_random_uuid(), @p2, '2026-03-09', '2026-03-13');
        INSERT INTO extraHours VALUES (gen_random_uuid(), @p1, '2026-03-05', '2026-03-05 18:00', '2026-03-05 20:30', 'HE1', '2:30')",
        Guid.Parse(Department), Guid.Parse(Ana), Guid.Parse(Rui));

    /// <summary>The records of that kind the stand-in keeps for the entity code; null when it does not answer.</summary>
    public static JToken[] Records(string kind, string entity)
    {
        // Any failure, such as a refused connection or an unparsable body, yields null, which the
        // fixture reads as not started yet. An empty array means the server answered with no
        // match.
        try
        {
            string text = new WebClient().DownloadString("http://127.0.0.1:18086/unikpeople/" + kind);
            // Each test exports under its own entity code (E1, E2, E3) and reads back only those,
            // since nothing here clears the server's records between tests.
            return JArray.Parse(text).Where(r => (string)r["codigo_entidade"] == entity).ToArray();
        }
        catch (Exception) { return null; }
    }

    /// <summary>Requests the page with the tree's choice posted, then builds the tree, runs InitData and sets the dates, as a first load would.</summary>
    private static UnikpeopleExport Open(string chosen, string start = "2026-03-01", string end = "2026-03-31")
    {
        PortalHost.SignIn("unikpeople");
        // The key is the tree's full name under the master page. A null choice posts an empty
        // form, so nothing is selected.
        var page = (UnikpeopleExport)PortalHost.Request(PagePath, form: chosen == null ? "" : "ctl00$MainContent$SelectionTree$TreeDeps=" + chosen);
        Assert.Equal(403, page.Response.StatusCode);
        var tree = PortalHost.Get<SelectionTree>(page, "SelectionTree");
        PortalHost.Invoke(tree, "Page_Load", tree, EventArgs.Empty);
        // InitData is non-public, so it is reached by reflection.
        typeof(UnikpeopleExport).GetMethod("InitData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
        // Set after InitData so these dates, and not any it fills in, reach the handlers.
        PortalHost.Get<ASPxDateEdit>(page, "ASPxDateEditStartDate").Date = DateTime.Parse(start);
        PortalHost.Get<ASPxDateEdit>(page, "ASPxDateEditEndDate").Date = DateTime.Parse(end);
        return page;
    }

    private static void Click(UnikpeopleExport page, string handler) => PortalHost.Invoke(page, handler, page, EventArgs.Empty);

    /// <summary>Fills the six connection fields for the stand-in started by the fixture.</summary>
    private static void Connect(UnikpeopleExport page, string entity, string login = "unikpeople")
    {
        PortalHost.Get<ASPxTextBox>(page, "ASPxTextBoxAuthUrl").Text = "http://127.0.0.1:18086/unikpeople/auth";
        PortalHost.Get<ASPxTextBox>(page, "ASPxTextBoxApiUrl").Text = "http://127.0.0.1:18086/unikpeople";
        PortalHost.Get<ASPxTextBox>(page, "ASPxTextBoxAuthCode").Text = "unikpeople";
        PortalHost.Get<ASPxTextBox>(page, "ASPxTextBoxLogin").Text = login;
        PortalHost.Get<ASPxTextBox>(page, "ASPxTextBoxPassword").Text = "unikpeople";
        PortalHost.Get<ASPxTextBox>(page, "ASPxTextBoxEntityCode").Text = entity;
    }

    [Fact]
    public void Consult()
    {
        PortalHost.Run(() =>
        {
            var page = Open(Department);
            Click(page, "ButtonConsult_Click");
            Assert.Equal(new[] { "absences", "vacations", "extra_hours" }, page.ExportRows.Select(r => r.EntityType));
            Assert.Equal(new[] { "Ana", "Rui", "Ana" }, page.ExportRows.Select(r => r.EmployeeName));
            // Two meal allowances, one on each day of the absence.
            Assert.Equal("2", page.ExportRows[0].AbsenceMealAllowance);
            Assert.Same(page.ExportRows, PortalHost.Get<ASPxGridView>(page, "ASPxGridView1").DataSource);
        });
    }

    [Fact]
    public void ConsultNotices()
    {
        PortalHost.Run(() =>
        {
            var page = Open(Department, "2026-03-31", "2026-03-01");
            Click(page, "ButtonConsult_Click");
            Assert.Equal("Error: " + Resx.TheStartDateMayNotExceedTheEndDate, page.Alerts.Last());

            page = Open(null);
            Click(page, "ButtonConsult_Click");
            Assert.Equal("Warning: " + Resx.YouMustSelectAtLeastOneEmployee, page.Alerts.Last());

            page = Open(Rui);
            ((ASPxListBox)PortalHost.Get<ASPxDropDownEdit>(page, "ASPxDropDownEditTypes").FindControl("listBoxTypes")).Items.ForEach(i => i.Selected = false);
            Click(page, "ButtonConsult_Click");
            Assert.Equal("Info: " + Resx.NoDataToDisplayCheckIfHaveCodesParameterized, page.Alerts.Last());

            // Rui's vacation runs from 9 to 13 March, outside this window, so nothing is found.
            page = Open(Rui, "2026-03-01", "2026-03-08");
            Click(page, "ButtonConsult_Click");
            Assert.Equal("Info: " + Resx.NoDataToDisplayCheckIfHaveCodesParameterized, page.Alerts.Last());
            Assert.Empty(page.ExportRows);
        });
    }

    [Fact]
    public void Export()
    {
        PortalHost.Run(() =>
        {
            var page = Open(Department);
            Click(page, "ButtonConsult_Click");
            Connect(page, "E1");
            Click(page, "ButtonExport_Click");
            Assert.Equal("Success: Export: 3 Records OK", page.Alerts.Last());

            // The HR number when there is one, else the number; the absence's two meal allowances as subsidies.
            var assiduity = Records("assiduity", "E1");
            // The vacation carries no code and 0 hours and subsidies. The extra hour's 2:30
            // becomes 2.5.
            Assert.Equal(new[] { "RH-901|2026-03-02|2026-03-03|FS|16|2", "902|2026-03-09|2026-03-13||0|0" },
                assiduity.Select(r => string.Join("|", r["num_funcionario"], r["data_inicio"], r["data_fim"], r["codigo"], r["quantidade"], r["qnt_subsidios"])));
            var extra = Records("extra-hours", "E1").Single();
            Assert.Equal("RH-901|2026-03-05|18:00|20:30|HE1|2.5", string.Join("|", extra["num_funcionario"], extra["data_inicio"], extra["hora_inicio"], extra["hora_fim"], extra["tipo"], extra["quantidade"]));
        });
    }

    [Fact]
    public void ExportRefusals()
    {
        PortalHost.Run(() =>
        {
            // This exports before any consult, so there are no rows yet.
            var page = Open(Department);
            Connect(page, "E2");
            Click(page, "ButtonExport_Click");
            Assert.Equal("Error: " + Resx.TheTableHasNoData, page.Alerts.Last());

            Click(page, "ButtonConsult_Click");
            Connect(page, "");
            Click(page, "ButtonExport_Click");
            Assert.Equal("Error: " + Resx.YouMustFillAllFieldsWithValidValues, page.Alerts.Last());

            // The auth endpoint refuses this login. The asserts after it show that none of the
            // three attempts reached entity E2.
            Connect(page, "E2", "intruder");
            Click(page, "ButtonExport_Click");
            Assert.Equal("Error: " + Resx.AnErrorOccurredCommunicatingWithTheServerPleaseCheckYourConnectionAndTryAgain, page.Alerts.Last());
            Assert.Empty(Records("assiduity", "E2"));
            Assert.Empty(Records("extra-hours", "E2"));
        });
    }

    [Fact]
    public void ExportCountsAFailedBatchWhole()
    {
        PortalHost.Run(() =>
        {
            // An extra hour without its entry time is refused by the API, and with it the whole extra-hours batch.
            PortalHost.Db.Execute("INSERT INTO extraHours (idExtraHours, idEmployees, date, code) VALUES (gen_random_uuid(), @p0, '2026-03-06', 'HE1')", Guid.Parse(Rui));
            var page = Open(Department);
            Click(page, "ButtonConsult_Click");
            Connect(page, "E3");
            Click(page, "ButtonExport_Click");
            // Assiduity's two records go through. The extra-hours batch holds Ana's valid record
            // and Rui's refused one, and both count as errors.
            Assert.Equal("Warning: Export: 2 OK, 2 " + Resx.AnErrorOccurred, page.Alerts.Last());
            Assert.Equal(2, Records("assiduity", "E3").Length);
            Assert.Empty(Records("extra-hours", "E3"));
        });
    }
}
