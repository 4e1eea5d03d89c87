using System;
using System.Linq;
using DevExpress.Web;
using Xunit;

/// <summary>The absences panel for employee 4711 on 2026-03-10, through the harness.</summary>
public class AbsencesPanelTests
{
    private const string PagePath = "EmployeeAbsenceReasons.aspx", Day = "number=4711&date=2026-03-10", Grid = "ctl00$MainContent$ASPxGridView1";
    /// <summary>
    /// These reason GUIDs are fixed, so InlineData can pass them as constants and Seed inserts the
    /// same ids.
    /// </summary>
    private const string Doctor = "00000000-0000-0000-0004-000000000011", Family = "00000000-0000-0000-0004-000000000012";

    // The day's absences in grid order: 0 a system fault set by software, 1 Doctor (hours, one file), 2 Family (2 h).
    // Movements 08:00 and 12:30 (4.5 h worked); 22 vacation days and older ones; days used before.
    private static void Seed(bool admin = false, double hours = 8, double older = 0, double used = 0)
    {
        // Parameters are positional. @p6 is at once the role, the user, the Doctor absence that
        // the justification file points to, and the work resume; @p7 and @p8 are the reasons. Only
        // this employee's movements are deleted, while the other tables are emptied.
        PortalHost.Db.Execute(@"DELETE FROM trackingRequests; DELETE FROM contingentValues; DELETE FROM workResumes; DELETE FROM vacations;
            DELETE FROM vacationEntitlements; DELETE FROM absences; DELETE FROM movements WHERE idEmployee = @p5; UPDATE parameters SET automaticRecalcData = true;
            INSERT INTO roles VALUES (@p6, 'Role', @p0) ON CONFLICT (idRoles) DO UPDATE SET isAdmin = @p0;
            INSERT INTO employees (idEmployees, number, name) VALUES (@p5, 4711, 'Ana Silva') ON CONFLICT DO NOTHING;
            INSERT INTO users VALUES (@p6, 'absences', @p5, @p6) ON CONFLICT DO NOTHING;
            INSERT INTO reasons VALUES (@p7, 'DOC', 'Doctor'), (@p8, 'FAM', 'Family') ON CONFLICT DO NOTHING;
            INSERT INTO movements (idMoviments, idEmployee, date) VALUES (gen_random_uuid(), @p5, '2026-03-10 08:00'), (gen_random_uuid(), @p5, '2026-03-10 12:30');
            INSERT INTO absences VALUES (gen_random_uuid(), @p5, '00000000-0000-0000-0003-000000000001', '2026-03-10 08:00', '2026-03-10 08:00', 0, NULL, true, false),
                (@p6, @p5, @p7, '2026-03-10 09:00', '2026-03-10 17:00', @p1, 'flu', false, true), (gen_random_uuid(), @p5, @p8, '2026-03-10 14:00', '2026-03-10 16:00', 2, NULL, false, true);
            INSERT INTO justificationFiles VALUES (gen_random_uuid(), @p6, 'note.txt', 'doctor note');
            INSERT INTO vacationEntitlements VALUES (@p5, 2026, 22, @p3);
            INSERT INTO vacations VALUES (gen_random_uuid(), @p5, '2026-01-05', '2026-01-05', '2026-01-05', @p4);
            INSERT INTO workResumes (idWorkResumes, idEmployees, date, systemAbsence) VALUES (@p6, @p5, '2026-03-10', true)",
            admin, hours, null, older, used, Guid.Parse("00000000-0000-0000-0004-000000000002"), Guid.Parse("00000000-0000-0000-0004-000000000001"), Guid.Parse(Doctor), Guid.Parse(Family));
    }

    private static object Value(string sql) => PortalHost.Db.Scalar(sql);

    private static BasePageExtended Open() { PortalHost.SignIn("absences"); return PortalHost.Request(PagePath, Day); }

    private static BasePageExtended Post(string form, string handler = null) => PortalHost.Request(PagePath, Day, form, handler);

    /// <summary>
    /// This is a grid callback as the client posts it; for example, delete:0 acts on the first row.
    /// </summary>
    private static string Event(string argument) => "__EVENTTARGET=" + Grid + "&__EVENTARGUMENT=" + argument;

    [Fact]
    public void List_AndRefresh()
    {
        Seed();
        PortalHost.Run(() =>
        {
            PortalHost.SignIn("nobody");
            // A login with no users row is refused with 403.
            Assert.Equal(403, PortalHost.Request(PagePath, Day).Response.StatusCode);

            Assert.Equal(new[] { "Fault (system)", "Doctor", "Family" }, Open().PanelAbsenceDtoList.Select(a => a.ReasonName));
            Assert.Contains("<td>Ana Silva</td>", PortalHost.Html);
            // Split gives one more piece than there are matches, so 2 means a single download
            // button, the Doctor row's.
            Assert.Equal(2, PortalHost.Html.Split(new[] { "ImageButtonDownload\"" }, StringSplitOptions.None).Length);

            // The row is deleted in the database behind the page, so the refresh must reread: 3
            // rows become 2.
            PortalHost.Db.Execute("DELETE FROM absences WHERE hours = 2");
            Assert.Equal(2, Post("", "ASPxButtonRefresh_Click").PanelAbsenceDtoList.Count);

            // An unknown employee or a date in another form opens the page with an empty list.
            foreach (string query in new[] { "number=999&date=2026-03-10", "number=4711&date=10-03-2026" })
            {
                Assert.Equal(200, PortalHost.Request(PagePath, query).Response.StatusCode);
                Assert.DoesNotContain("<td>Ana Silva</td>", PortalHost.Html);
            }
        });
    }

    [Fact]
    public void NewAndSee_OpenThePanel()
    {
        Seed();
        PortalHost.Run(() =>
        {
            Open();
            Assert.True(Post("", "ButtonNew_Click").PanelAbsenceAbsenceSelected.Absence.IsNew);
            Assert.Contains("showPanel();", PortalHost.Html);

            // Row 1 is the Doctor absence.
            var page = Post(Event("custom:processOnServerSeeButton:1"));
            Assert.Equal("true", PortalHost.Get<ASPxGridView>(page, "ASPxGridView1").JSProperties["cpShowPanel"]);
        });
    }

    [Fact]
    public void New_SavesAnAbsenceWithAReason()
    {
        Seed();
        PortalHost.Run(() =>
        {
            const string Panel = "ctl00$MainContent$";
            Open();
            Post("", "ButtonNew_Click");
            // The reason field is left last so each post can append its GUID.
            string form = Panel + "TextBoxStart=10:00&" + Panel + "TextBoxEnd=12:30&" + Panel + "TextBoxHours=2.5&" + Panel + "TextBoxComments=dentist&" + Panel + "ButtonSaveAbsence=Save&" + Panel + "DropDownListReason=";
            // The empty first reason, then Family.
            Assert.Equal("Warning: You must fill all fields with valid values.", Post(form + Guid.Empty).Alerts.Single());
            // Three seeded absences plus the new one.
            Assert.Equal(4, Post(form + Family).PanelAbsenceDtoList.Count);
        });
        Assert.Equal(4L, Value("SELECT count(*) FROM absences"));
        // hours <> 2 leaves out the seeded Family absence.
        Assert.Equal("2026-03-10 10:00 12:30 2.5 dentist", Value("SELECT to_char(startDate, 'YYYY-MM-DD HH24:MI ') || to_char(endDate, 'HH24:MI ') || hours || ' ' || comments FROM absences WHERE reason = '" + Family + "' AND hours <> 2"));
    }

    [Theory]
    [InlineData(Family, "fluAlterada em ", ", por Ana Silva, de Doctor para Family.")]
    [InlineData(Doctor, "flu", "flu")]
    public void ChangeReason_SavesARealChangeWithItsTrail(string reason, string start, string end)
    {
        Seed();
        // The reason goes in as the argument because the body must capture no local variable. The
        // same holds for the array in the justify test.
        PortalHost.Run(reason, r =>
        {
            Open();
            // Edits row 1, the 8-hour Doctor absence.
            Post(Event("update:1&") + Grid + "$edit$IdReasons=" + r);
        });
        string comments = (string)Value("SELECT comments FROM absences WHERE hours = 8");
        Assert.StartsWith(start, comments);
        Assert.EndsWith(end, comments);
        Assert.Equal(reason, Value("SELECT reason FROM absences WHERE hours = 8").ToString());
        // Only a real change recalculates: 4.5 h is 08:00 to 12:30. An unchanged reason leaves the
        // value at 0.0.
        Assert.Equal(reason == Family ? 4.5 : 0.0, Value("SELECT workedHours FROM workResumes"));
    }

    [Theory]
    [InlineData(false, 4.5)]
    [InlineData(true, 0.0)]
    public void Delete_RecalculatesExceptForAdministrators(bool admin, double worked)
    {
        Seed(admin);
        PortalHost.Run(() =>
        {
            Open();
            // Row 0 is the system fault set by software.
            var page = Post(Event("delete:0"));
            Assert.Equal("The absence has been deleted successfully.", PortalHost.Get<ASPxGridView>(page, "ASPxGridView1").JSProperties["cpAlertMessage"]);
            Assert.Equal(2, page.PanelAbsenceDtoList.Count);
        });
        Assert.Equal(0L, Value("SELECT count(*) FROM absences WHERE setBySoftware"));
        Assert.Equal(false, Value("SELECT systemAbsence FROM workResumes"));
        Assert.Equal(true, Value("SELECT deleted FROM trackingRequests WHERE tableName = 'absences'"));
        Assert.Equal(0.0, Value("SELECT used FROM contingentValues"));
        // Movements at 08:00 and 12:30 give 4.5 h when recalculated. For an administrator the work
        // resume keeps 0.0.
        Assert.Equal(worked, Value("SELECT workedHours FROM workResumes"));
    }

    /// <summary>
    /// Days available are 22 + older - used. With 22 + 3 - 24 = 1, one full day converts; with 22 +
    /// 3 - 25 = 0, the conversion is refused. Row 2 (the 2-hour Family absence) and a 4-hour Doctor
    /// absence are not full days.
    /// </summary>
    [Theory]
    [InlineData(Grid + "$sel=1", 8, 3, 24, "Success: Absence successfully converted.")]
    [InlineData(Grid + "$sel=1&" + Grid + "$sel=2", 8, 3, 24, "Success: Absence successfully converted.\nWarning: You can only convert full-day absences.")]
    [InlineData(Grid + "$sel=1", 8, 3, 25, "Warning: You cannot select more days than the days you have available.")]
    [InlineData(Grid + "$sel=1", 4, 0, 0, "Warning: You can only convert full-day absences.")]
    [InlineData("", 8, 0, 0, "Warning: Please select at least one line.")]
    public void JustifyHolidays_FullDaysWhileTheBalanceAllows(string selection, double hours, double older, double used, string alert)
    {
        Seed(false, hours, older, used);
        // Selection and alert travel as one array argument, so the body captures nothing.
        PortalHost.Run(new[] { selection, alert }, a =>
        {
            Open();
            var page = Post(a[0], "ASPxButtonJustify_Click");
            Assert.Equal(a[1], string.Join("\n", page.Alerts));
        });
        bool converted = alert.StartsWith("Success");
        // A converted absence is gone, replaced by a one-day vacation ending at 23:59:59.
        Assert.Equal(converted ? 0L : 1L, Value("SELECT count(*) FROM absences WHERE hours = " + hours));
        Assert.Equal(converted ? 1L : 0L, Value("SELECT count(*) FROM vacations WHERE startDate = '2026-03-10' AND endDate = '2026-03-10 23:59:59'"));
    }

    [Fact]
    public void Download_SendsTheFiles()
    {
        Seed();
        PortalHost.Run(() =>
        {
            Open();
            // A click on an image button posts as its .x and .y coordinates.
            var page = Post(Grid + "$r1c4$ImageButtonDownload.x=1&" + Grid + "$r1c4$ImageButtonDownload.y=1");
            Assert.Equal("application/zip", page.Response.ContentType);
            // Html holds the response body; a zip archive starts with PK and keeps its file names
            // in clear.
            Assert.StartsWith("PK", PortalHost.Html);
            Assert.Contains("note.txt", PortalHost.Html);
        });
    }
}
