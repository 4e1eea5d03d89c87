using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using track.application;
using track.application.Dtos.Aggregates;
using track.application.Logic;
using track.domain;
using track.domain.DomainViewModels;
using track.domain.Entities;
using track.domain.Filters;
using track.domain.Logic;

/// <summary>The base of the portal's pages: the signed-in user's logic, the state kept in the session, alerts and shared helpers.</summary>
public partial class BasePageExtended : System.Web.UI.Page
{
    // The request's context, for session values read from a thread-pool thread.
    private readonly HttpContext context = HttpContext.Current;
    private bool sendingFile;

    /// <summary>A setting: the AppDomain's data of that name (the test harness sets it), else Web.config's appSettings.</summary>
    public static string Setting(string name) => AppDomain.CurrentDomain.GetData(name) as string ?? ConfigurationManager.AppSettings[name];

    private HttpSessionState SessionStore => (HttpContext.Current ?? context).Session;

    public T GetSessionValue<T>(string key) => SessionStore[key] is T t ? t : default;

    public void SetSessionValue(string key, object value) => SessionStore[key] = value;

    public TimeTrackLogic TimeTrackLogic => GetSessionValue<TimeTrackLogic>("TimeTrackLogic") ?? SignIn();
    public EmployeeDetails EmployeeDetails => TimeTrackLogic?.Logic.EmployeeDetails;
    public AuxiliarTables AuxiliarTables => TimeTrackLogic.Logic.AuxiliarTables;
    public Core Core => TimeTrackLogic.Logic.Core;

    // Sign-in stand-in: the signed-in user is the one whose login the setting SignedInUser names; null when there is none.
    private TimeTrackLogic SignIn()
    {
        var logic = new TimeTrackLogic(Setting("ConnectionString"));
        var crud = logic.Logic.CrudService;
        UserDto user = crud.GetByColumn<UserDto>(Setting("SignedInUser"), "Login").FirstOrDefault();
        if (user == null) return null;
        EmployeeDetails details = logic.Logic.EmployeeDetails;
        details.User = user;
        details.Employee = crud.Get<EmployeeDto>(user.IdEmployee ?? Guid.Empty);
        details.Role = crud.Get<RoleDto>(user.IdRole ?? Guid.Empty) ?? new RoleDto();
        details.EmployeeList = crud.GetAll<EmployeeAggregateDto>();
        SetSessionValue("TimeTrackLogic", logic);
        return logic;
    }

    public bool ValidateUserAccess() => ValidateUserAccess(null, true);

    /// <summary>True for a signed-in user when access is granted; otherwise the answer is 403 Forbidden.</summary>
    public bool ValidateUserAccess(string page, bool access)
    {
        if (TimeTrackLogic != null && access) return true;
        Response.StatusCode = 403;
        Response.SuppressContent = true;
        return false;
    }

    /// <summary>A request that ValidateUserAccess refused ends after the page's Load: no other handler of the page runs.</summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (Response.StatusCode == 403) Response.End();
    }

    public void AddViewPageAudit(string page, string detail)
    {
        string text = (page + " " + detail).Trim();
        Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeView, text, text, text, text, EmployeeDetails.User.IdUsers.ToString(), "Portal");
    }

    public void UpdateBreadcrumbText(string parent, string page) => ((Literal)Master.FindControl("Breadcrumb")).Text = parent + " / " + page;

    public void SetActiveMenuItems(string parent, string item)
    {
        ((WebControl)Master.FindControl(parent)).CssClass = "active";
        ((WebControl)Master.FindControl(item)).CssClass = "active";
    }

    /// <summary>The stand-in grid has no texts of its own to localize.</summary>
    public void ConfigureGridResources(ASPxGridView grid)
    {
    }

    /// <summary>The request's alerts, each "type: text", shown together by a script once the page loads.</summary>
    public List<string> Alerts { get; } = new List<string>();

    public void ShowAlertBox(string text, string type) => Alerts.Add(type + ": " + text);

    public void ShowAlertBox(string text, string type, string title) => ShowAlertBox(text, type);

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (Alerts.Count > 0)
            ClientScript.RegisterStartupScript(typeof(BasePageExtended), "alertBox", "alert(" + HttpUtility.JavaScriptStringEncode(string.Join("\n", Alerts), true) + ");", true);
    }

    protected override void Render(HtmlTextWriter writer)
    {
        if (!sendingFile) base.Render(writer);
    }

    public DataTable dtExcel5 { get => GetSessionValue<DataTable>("dtExcel5"); set => SetSessionValue("dtExcel5", value); }
    public DataTable dtExcel6 { get => GetSessionValue<DataTable>("dtExcel6"); set => SetSessionValue("dtExcel6", value); }

    /// <summary>The folder of uploaded files: the setting TempPath, relative to the web root.</summary>
    public string tempPath = Path.GetFullPath(Path.Combine(HttpRuntime.AppDomainAppPath, Setting("TempPath")));

    public void UpdateTempPath() => Directory.CreateDirectory(tempPath);

    public List<T> GetDropDownSelectedValues<T>(ASPxDropDownEdit dropDown, string listBoxId) =>
        ((ASPxListBox)dropDown.FindControl(listBoxId)).Items.Where(i => i.Selected).Select(i => (T)Convert.ChangeType(i.Value, typeof(T))).ToList();

    public void SyncDropDownTextFromListBox(ASPxDropDownEdit dropDown, string listBoxId) =>
        dropDown.Text = string.Join("; ", ((ASPxListBox)dropDown.FindControl(listBoxId)).Items.Where(i => i.Selected).Select(i => i.Text));

    public List<EmployeeTreatmentViewModel> EmployeesTreatmentList
    {
        get => GetSessionValue<List<EmployeeTreatmentViewModel>>("EmployeesTreatmentList");
        set => SetSessionValue("EmployeesTreatmentList", value);
    }

    public EmployeeTreatmentViewModel EmployeeTreatmentViewModelSelected
    {
        get => GetSessionValue<EmployeeTreatmentViewModel>("EmployeeTreatmentViewModelSelected");
        set => SetSessionValue("EmployeeTreatmentViewModelSelected", value);
    }

    public List<AbsenceWithReasonDto> PanelAbsenceDtoList
    {
        get => GetSessionValue<List<AbsenceWithReasonDto>>("PanelAbsenceDtoList");
        set => SetSessionValue("PanelAbsenceDtoList", value);
    }

    public AbsenceWithReasonDto PanelAbsenceAbsenceSelected
    {
        get => GetSessionValue<AbsenceWithReasonDto>("PanelAbsenceAbsenceSelected");
        set => SetSessionValue("PanelAbsenceAbsenceSelected", value);
    }

    // The employees' treatment page that chooses the employee and the day is not part of this code:
    // a query string ?number=<employee number>&date=yyyy-MM-dd selects them and that day's work resume;
    // an unknown number or a date in another form selects nothing.
    protected override void OnPreLoad(EventArgs e)
    {
        base.OnPreLoad(e);
        string number = Request.QueryString["number"];
        if (number == null || TimeTrackLogic == null) return;
        EmployeeTreatmentViewModelSelected = null;
        if (!int.TryParse(number, out int employeeNumber)
            || !DateTime.TryParseExact(Request.QueryString["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)) return;
        var crud = TimeTrackLogic.Logic.CrudService;
        EmployeeDto employee = crud.GetByColumn<EmployeeDto>(employeeNumber, "Number").FirstOrDefault();
        if (employee == null) return;
        Guid idEmployee = employee.IdEmployees;
        WorkResumeDto workResume = crud.GetByFilters<WorkResumeDto>(new[] { CrudFilter.Equal("IdEmployees", idEmployee), CrudFilter.Equal("Date", date) }).FirstOrDefault()
            ?? new WorkResumeDto { IdEmployees = idEmployee, Date = date };
        EmployeeTreatmentViewModelSelected = new EmployeeTreatmentViewModel { IdEmployee = idEmployee, Date = date, WorkResume = workResume };
        EmployeesTreatmentList = new List<EmployeeTreatmentViewModel> { EmployeeTreatmentViewModelSelected };
    }

    public void MergeEmployee(List<AbsenceWithReasonDto> rows) =>
        rows.ForEach(r => r.EmployeeName = EmployeeDetails.EmployeeList.FirstOrDefault(e => e.IdEmployees == r.IdEmployee)?.Name);

    /// <summary>Sends the absence's justification files in a zip instead of the page.</summary>
    public void DownloadAbsences(string idAbsences)
    {
        DataTable files = TimeTrackLogic.Logic.Db.Query("SELECT fileName, content FROM justificationFiles WHERE idAbsences = @p0", Guid.Parse(idAbsences));
        using (var stream = new MemoryStream())
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (DataRow row in files.Rows)
                {
                    byte[] content = (byte[])row["content"];
                    using (Stream entry = zip.CreateEntry((string)row["fileName"]).Open()) entry.Write(content, 0, content.Length);
                }
            }
            sendingFile = true;
            Response.Clear();
            Response.ContentType = "application/zip";
            Response.AddHeader("Content-Disposition", "attachment; filename=justifications.zip");
            Response.BinaryWrite(stream.ToArray());
        }
    }
}
