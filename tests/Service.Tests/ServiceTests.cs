using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using ClosedXML.Excel;
using time.track;
using track.domain;
using track.infrastructure.data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The service's jobs through timetrackService.ProcessService (the tick) on timetrack_test_service,
/// with the stubs server on 18085 and an SMTP capture on 12525; hour-bound jobs through their
/// pieces that do not read the clock.
/// </summary>
public class ServiceTests : IDisposable
{
    /// <summary>
    /// Shared by every test. The tests run one at a time, per the assembly attribute, because they
    /// clear the same tables and bind the same ports.
    /// </summary>
    private static readonly Db db = new Db(ConfigurationManager.ConnectionStrings["timetrack"].ConnectionString);
    private static readonly HttpClient http = new HttpClient();
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets fresh listeners, and Dispose stops
    /// them to free 18085 and 12525 for the next one.
    /// </summary>
    private readonly HttpListener stubs = Stubs.Program.Start(18085);
    private readonly SmtpCapture smtp = new SmtpCapture(12525);
    private readonly timetrackService service;
    private static readonly DateTime yesterday = DateTime.Today.AddDays(-1);

    public ServiceTests()
    {
        // The profile and department kept are the ones AppIdentifiers names and Employee uses.
        // Mail goes to the capture, and task movements are approved after 3 days, which the task
        // test relies on.
        db.Execute(@"DELETE FROM manualSMSResponses; DELETE FROM manualSMS; DELETE FROM alertsSMS; DELETE FROM alertsEmail;
            DELETE FROM employeesAlerts; DELETE FROM taskPeriods; DELETE FROM movements; DELETE FROM employeeProfiles;
            DELETE FROM profileMonthSchedules; DELETE FROM monthSchedules; DELETE FROM schedules; DELETE FROM employees;
            DELETE FROM profiles WHERE idProfile <> @p0; DELETE FROM departments WHERE idDepartment <> @p1;
            UPDATE parameters SET smtpServer = '127.0.0.1', smtpPort = 12525, smtpEmail = 'tt@example.com',
                automaticallyApproveTaskManagementMovementsAfterXDays = 3", AppIdentifiers.idProfile, AppIdentifiers.idDepartment);
        // An empty client id with false is the single local-database service, as Program starts it
        // outside the cloud.
        service = new timetrackService("", false);
    }

    public void Dispose()
    {
        stubs.Stop();
        smtp.Dispose();
    }

    private static DataRow[] Rows(string sql, params object[] values) => db.Query(sql, values).Select();

    private static Guid Employee(int number, string email = null, bool automatic = false, DateTime? exit = null)
    {
        Guid id = Guid.NewGuid();
        // The default exit of 2100-12-31 stands for no exit date; the UMan test expects the same
        // value for a new hire without one.
        db.Execute(@"INSERT INTO employees (idEmployees, number, name, idDepartment, companyEmail, automaticInsOuts, exitDateDecrypt)
            VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", id, number, "E" + number, AppIdentifiers.idDepartment, email, automatic, exit ?? new DateTime(2100, 12, 31));
        return id;
    }

    private static void Movement(Guid employee, DateTime date, bool manual = false, bool task = false, bool? isEntry = null)
    {
        db.Execute(@"INSERT INTO movements (idMoviments, idEmployee, date, device, manualyClassified, taskManagement, isEntry)
            VALUES (gen_random_uuid(), @p0, @p1, 'D1', @p2, @p3, @p4)", employee, date, manual, task, isEntry);
    }

    /// <summary>The employees work a schedule from entry to exit on the day (their own profile and month schedule).</summary>
    private static void Schedule(DateTime day, int entry, int exit, params Guid[] employees)
    {
        Guid schedule = Guid.NewGuid(), profile = Guid.NewGuid(), month = Guid.NewGuid();
        // Hours go in on 1 January 1800 because only the time of day counts. monthSchedules has
        // one column per day of the month, so day 15 fills day15. unnest turns the Guid array into
        // one profile row per employee, valid from 1900 to 2100.
        db.Execute($@"INSERT INTO schedules (idSchedules, name, entryHour, exitHour) VALUES (@p0, 'S', @p3, @p4);
            INSERT INTO profiles VALUES (@p1, 'P');
            INSERT INTO monthSchedules (idMonthSchedules, day{day.Day}) VALUES (@p2, @p0);
            INSERT INTO profileMonthSchedules VALUES (gen_random_uuid(), @p1, @p5, @p6, @p2);
            INSERT INTO employeeProfiles SELECT gen_random_uuid(), e, @p1, '1900-01-01', '2100-01-01' FROM unnest(@p7) e",
            schedule, profile, month, new DateTime(1800, 1, 1, entry, 0, 0), new DateTime(1800, 1, 1, exit, 0, 0), day.Year, day.Month, employees);
    }

    private static Guid Alert(Guid employee, Guid type, DateTime? scheduled = null, string report = null, Guid? superior = null)
    {
        Guid id = Guid.NewGuid();
        db.Execute(@"INSERT INTO employeesAlerts (idEmployeesAlerts, idEmployee, idAlertType, scheduledTime, report, idSuperior,
            superiorSubjectTemplate, superiorBodyTemplate, sendToSuperior, sendToSpecificEmail) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 'Report', 'Attached.', true, 'hr@example.com')",
            id, employee, type, scheduled?.TimeOfDay, report, superior);
        return id;
    }

    private static void Email(Guid? alert, string to, string attach = "", bool onlyOnScheduledTime = false)
    {
        db.Execute(@"INSERT INTO alertsEmail (idAlertsEmail, idEmployeesAlerts, emailsToSend, subjecToSend, bodyToSend, attachPath, onlySendOnScheduledTime)
            VALUES (gen_random_uuid(), @p0, @p1, 'Alert', 'Body', @p2, @p3)", alert, to, attach, onlyOnScheduledTime);
    }

    private static string Post(string url, string json) =>
        http.PostAsync("http://127.0.0.1:18085/" + url, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;

    private static string Get(string url) => http.GetStringAsync("http://127.0.0.1:18085/" + url).Result;

    /// <summary>Now, away from a minute's end, so a tick started at once sees the same minute.</summary>
    private static DateTime SameMinute()
    {
        // Past second 50 it waits 11 s, so a call at 12:00:55 returns 12:01:06 and the tick still
        // runs within 12:01.
        if (DateTime.Now.Second > 50) Thread.Sleep(11000);
        return DateTime.Now;
    }

    [Fact]
    public void UntreatedMovementsAreAnalysedByTheirOrderAndGetApprovalLevelOne()
    {
        Guid ana = Employee(1);
        Movement(ana, yesterday.AddHours(8));
        Movement(ana, yesterday.AddHours(12));
        Movement(ana, yesterday.AddHours(13), manual: true, isEntry: false);
        Movement(ana, yesterday.AddHours(17));

        service.ProcessService();

        var rows = Rows("SELECT isEntry, trated, aprovmentLevel FROM movements ORDER BY date");
        // Ordered by date, only the 8:00 movement is taken as an entry; the manually classified
        // 13:00 one keeps its false.
        Assert.Equal(new object[] { true, false, false, false }, rows.Select(r => r["isEntry"]));
        Assert.All(rows, r => Assert.Equal(new object[] { true, 1 }, new[] { r["trated"], r["aprovmentLevel"] }));
    }

    [Fact]
    public void TaskMovementsPairIntoPeriodsAndOldOnesAreApprovedOnceADay()
    {
        Guid ana = Employee(1);
        DateTime old = DateTime.Today.AddDays(-5);
        Movement(ana, old.AddHours(9), task: true);
        Movement(ana, old.AddHours(11), task: true);
        Movement(ana, old.AddHours(15), task: true);
        Movement(ana, yesterday.AddHours(9), task: true);

        service.ProcessService();
        Movement(ana, old.AddHours(16), task: true);
        // The second tick sees the 16:00 movement that was added after the first.
        service.ProcessService();

        var periods = Rows("SELECT startDate, endDate FROM taskPeriods ORDER BY startDate");
        // 9:00 pairs with 11:00, and 15:00 pairs with yesterday's 9:00, not with the 16:00 added
        // later.
        Assert.Equal(new object[] { old.AddHours(9), old.AddHours(11), old.AddHours(15), yesterday.AddHours(9) },
            periods.SelectMany(p => new[] { p["startDate"], p["endDate"] }));
        // Only the three five-day-old movements seen by the first tick are approved. The later
        // 16:00 one is just as old but stays unapproved and is the single unprocessed row.
        Assert.Equal(new object[] { true, true, true, false, false }, Rows("SELECT approved FROM movements ORDER BY date").Select(r => r["approved"]));
        Assert.Single(Rows("SELECT 1 FROM movements WHERE NOT processed"));
    }

    [Fact]
    public void AutomaticInsOutsGoToEnabledMarkedEmployeesWithAScheduleAndNoMovement()
    {
        Guid night = Employee(1, automatic: true), moved = Employee(2, automatic: true), notMarked = Employee(3),
            disabled = Employee(4, automatic: true);
        db.Execute("UPDATE employees SET enable = false WHERE idEmployees = @p0", disabled);
        // 22 to 6 crosses midnight, so the automatic exit falls today at 6:00.
        Schedule(yesterday, 22, 6, night, moved, notMarked, disabled);
        Movement(moved, yesterday.AddHours(10));

        // Called directly because this job is bound to the hour.
        service.Logic.Core.CheckAutomaticInsOuts();

        var rows = Rows("SELECT idEmployee, date, isEntry FROM movements WHERE device = 'Automatic' ORDER BY date");
        Assert.All(rows, r => Assert.Equal(night, r["idEmployee"]));
        Assert.Equal(new object[] { yesterday.AddHours(22), true, DateTime.Today.AddHours(6), false }, rows.SelectMany(r => new[] { r["date"], r["isEntry"] }));
    }

    [Fact]
    public void EmployeesPastTheirExitDateAreDisabled()
    {
        Guid gone = Employee(1, exit: yesterday), stays = Employee(2, exit: DateTime.Today.AddDays(1)), lastDay = Employee(3, exit: DateTime.Today);

        service.DbMethods.UpdateInactiveUsersInAccess();

        // Only an exit date already past disables an employee; an exit of today keeps them
        // enabled.
        Assert.Equal(new object[] { false, true, true }, Rows("SELECT enable FROM employees ORDER BY number").Select(r => r["enable"]));
    }

    [Fact]
    public void QueuedEmailsGoOutByTheHourAndAttachmentRules()
    {
        Guid late = Alert(Employee(1), AppIdentifiers.idAlertsTypeImmediateLate, DateTime.Now.AddHours(-1));
        Email(late, "a@example.com;b@example.com");
        Email(late, "c@example.com", attach: "/nonexistent.xlsx");
        Email(late, "d@example.com", onlyOnScheduledTime: true);
        Email(null, "e@example.com");
        // c's row is marked sent without any mail going out. e, which has no alert, only goes from
        // 8:00 on, so the counts depend on the hour. d waits for its scheduled time.
        service.SendAttachEmails = false;

        service.ProcessService();

        bool daytime = DateTime.Now.Hour >= 8;
        Assert.Equal(daytime ? 2 : 1, smtp.Mails.Count);
        // Addresses joined by ';' arrive as one comma-separated To header.
        Assert.Contains("To: a@example.com, b@example.com", smtp.Mails[0]);
        Assert.Equal(daytime ? "a c e" : "a c", string.Join(" ", Rows("SELECT left(emailsToSend, 1) e FROM alertsEmail WHERE sent ORDER BY 1").Select(r => r["e"])));
    }

    [Fact]
    public void AnEmailOnlyForItsScheduledTimeGoesInThatMinute()
    {
        var table = new DataTable();
        table.Columns.Add("scheduledTime", typeof(object));
        DataRow at = table.Rows.Add(new TimeSpan(9, 30, 0)), none = table.Rows.Add(DBNull.Value);
        DateTime day = DateTime.Today;

        // Hour and minute must match, at any second. 21:30 is not 9:30, and a missing scheduled
        // time never matches.
        Assert.True(service.NeedToExecute(at, day.AddHours(9).AddMinutes(30).AddSeconds(59)));
        Assert.False(service.NeedToExecute(at, day.AddHours(9).AddMinutes(31)));
        Assert.False(service.NeedToExecute(at, day.AddHours(21).AddMinutes(30)));
        Assert.False(service.NeedToExecute(none, day.AddHours(9).AddMinutes(30)));
    }

    [Fact]
    public void SmsBeyondTheQuotaAreDeletedDeliveryIsPolledAndRepliesAreLinked()
    {
        Guid late = Alert(Employee(1), AppIdentifiers.idAlertsTypeImmediateLate);
        db.Execute("INSERT INTO alertsSMS (idAlertsSMS, idEmployeesAlerts, numberToSend, messageToSend) VALUES (gen_random_uuid(), @p0, '911', 'Late')", late);
        db.Execute("INSERT INTO manualSMS (idManualSMS, number, message) VALUES (gen_random_uuid(), '912', 'Queued')");
        // The id the server gave the earlier send ties the manual row to its delivery status.
        int id = (int)Newtonsoft.Json.Linq.JObject.Parse(Post("sms/send", "{number:'911',message:'Sent before'}"))["id"];
        db.Execute("INSERT INTO manualSMS (idManualSMS, number, message, dateSent, id) VALUES (gen_random_uuid(), '911', 'Sent before', @p0, @p1)", DateTime.Now.AddHours(-1), id);
        Post("sms/incoming", "{number:'911',message:'Yes'}");
        Post("sms/incoming", "{number:'999',message:'Today'}");
        Post("sms/incoming", "{number:'999',message:'Old',createdAt:'" + yesterday.ToString("s") + "'}");

        service.ProcessService();

        // Both queued messages, the alert's to 911 and the manual one to 912, are gone; only the
        // row sent before remains.
        Assert.Empty(Rows("SELECT 1 FROM alertsSMS"));
        DataRow manual = Rows("SELECT * FROM manualSMS").Single();
        Assert.NotEqual(DBNull.Value, manual["dateConfirmation"]);
        Assert.Equal("Yes", Rows("SELECT message FROM manualSMSResponses WHERE idManualSMS = @p0", manual["idManualSMS"]).Single()["message"]);
        // The reply from 911 is consumed and linked, yesterday's is dropped, and today's one from
        // an unknown number stays.
        string left = Get("sms/incoming");
        Assert.Contains("Today", left);
        Assert.DoesNotContain("Yes", left);
        Assert.DoesNotContain("Old", left);
    }

    [Fact]
    public void ADueReportAlertWritesAnXlsxAndMailsItToTheSuperiorAndTheAddress()
    {
        Guid boss = Employee(9, "boss@example.com"), ana = Employee(1);
        Movement(ana, yesterday.AddHours(9));
        Movement(ana, yesterday.AddHours(18));
        Schedule(yesterday, 9, 18, ana);
        Alert(ana, AppIdentifiers.idAlertsTypeReportsAvailaible, SameMinute(), "1;", boss);

        service.ProcessService();

        // The superior's address comes first, then the specific address, each followed by ';'.
        string path = (string)Rows("SELECT attachPath FROM alertsEmail WHERE sent AND emailsToSend = 'boss@example.com;hr@example.com;'").Single()["attachPath"];
        using (var workbook = new XLWorkbook(path))
        {
            Assert.Equal("E1", workbook.Worksheet("Data").Cell(4, 2).GetString());
            Assert.Equal("S", workbook.Worksheet("Schedule").Cell(4, 4).GetString());
        }
        // The stored path may use backslashes, which GetFileName does not split on outside
        // Windows.
        Assert.Contains("filename=" + Path.GetFileName(path.Replace('\\', '/')), Assert.Single(smtp.Mails));
    }

    /// <summary>
    /// Report type 1 does not reach back 5 days, type 2 reaches 5 but not 20, and type 3 reaches
    /// 20.
    /// </summary>
    [Theory]
    [InlineData("1;", 5, false)]
    [InlineData("2;", 5, true)]
    [InlineData("2;", 20, false)]
    [InlineData("3;", 20, true)]
    public void AReportCoversItsTypesWindow(string type, int daysAgo, bool built)
    {
        Guid ana = Employee(1);
        DateTime day = DateTime.Today.AddDays(-daysAgo);
        Movement(ana, day.AddHours(9));
        Schedule(day, 9, 18, ana);
        Alert(ana, AppIdentifiers.idAlertsTypeReportsAvailaible, SameMinute(), type, ana);

        service.ProcessService();

        Assert.Equal(built ? 1 : 0, Rows("SELECT 1 FROM alertsEmail").Length);
    }

    [Fact]
    public void UmanEmployeesAreImportedMatchedAndDated()
    {
        Guid eva = Employee(5);
        Post("uman/employees", @"[
            {companyToken:'ACME', departmentId:'D10', departmentDescription:'Sales', employeeId:'AB-0123', name:'Carla', admissionDate:'2020-01-01', resignationDate:'0001-01-01'},
            {companyToken:'ACME', departmentId:'D10', departmentDescription:'Sales', employeeId:'HR-5', name:'Eva', admissionDate:'2019-01-01', resignationDate:'" + yesterday.ToString("s") + @"'},
            {companyToken:'ACME', departmentId:'D10', departmentDescription:'Sales', employeeId:'HR-7', name:'Rui', admissionDate:'2019-01-01', resignationDate:'" + DateTime.Today.ToString("s") + "'}]");
        service.UManApiUrl = "http://127.0.0.1:18085/uman/";
        service.UManLogin = service.UManPassword = "uman";

        service.ProcessService();
        // The import finishes after the tick returns, so this waits up to 50 × 200 ms for all
        // three employees.
        for (int i = 0; i < 50 && Rows("SELECT 1 FROM employees WHERE companyNumber = 'ACME'").Length < 3; i++) Thread.Sleep(200);

        var rows = Rows("SELECT e.*, d.code, d.name AS department FROM employees e JOIN departments d USING (idDepartment) ORDER BY number");
        // Eva is matched on number 5, taken from HR-5, and keeps her id. She resigned yesterday,
        // so she is disabled.
        Assert.Equal(new object[] { 5, "Eva", "HR-5", false, yesterday, "D10" }, new[] { "number", "name", "rhEmployeeNumber", "enable", "exitDateDecrypt", "code" }.Select(c => rows[0][c]));
        Assert.Equal(eva, rows[0]["idEmployees"]);
        // Rui's last day is today: still enabled.
        Assert.Equal(new object[] { 7, true, DateTime.Today }, new[] { "number", "enable", "exitDateDecrypt" }.Select(c => rows[1][c]));
        // AB-0123 gives number 123. A resignation date of 0001-01-01 means none and is stored as
        // 2100-12-31. The new department takes the description as its name.
        Assert.Equal(new object[] { 123, "Carla", true, new DateTime(2100, 12, 31), "Sales" }, new[] { "number", "name", "enable", "exitDateDecrypt", "department" }.Select(c => rows[2][c]));
        // Three employees share D10, but it is created only once.
        Assert.Single(Rows("SELECT 1 FROM departments WHERE code = 'D10'"));
    }
}
