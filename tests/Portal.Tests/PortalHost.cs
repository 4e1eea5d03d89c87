using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using track.infrastructure.data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The portal's test harness: Run(body) runs a test body in the web application (database timetrack_test_portal),
/// where SignIn starts a session and Request builds a page from its markup and runs it.</summary>
public static class PortalHost
{
    public const string ConnectionString = "Host=127.0.0.1;Username=timetrack;Password=timetrack;Database=timetrack_test_portal";
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static Db Db { get; } = new Db(ConnectionString);
    private static Remote remote;
    private static HttpSessionStateContainer session;

    /// <summary>The body is sent to the web application's AppDomain, so it must capture no local variable.</summary>
    public static void Run(Action body) => Run(body, new object[0]);

    public static void Run<T>(T arg, Action<T> body) => Run(body, new object[] { arg });

    private static void Run(Delegate body, object[] args)
    {
        if (remote == null)
        {
            string tests = Path.GetDirectoryName(new Uri(typeof(PortalHost).Assembly.CodeBase).LocalPath);
            string web = Path.GetFullPath(Path.Combine(tests, "../../../../../Portal"));
            foreach (string dll in new[] { "Portal.Tests.dll", "xunit.assert.dll", "xunit.core.dll", "xunit.abstractions.dll" })
                File.Copy(Path.Combine(tests, dll), Path.Combine(web, "bin", dll), true);
            remote = (Remote)ApplicationHost.CreateApplicationHost(typeof(Remote), "/", web);
        }
        string error = remote.Run(body, args);
        if (error != null) throw new Xunit.Sdk.XunitException(error);
    }

    public class Remote : MarshalByRefObject
    {
        public string Run(Delegate body, object[] args)
        {
            try { body.DynamicInvoke(args); return null; }
            catch (TargetInvocationException ex) { return ex.InnerException.ToString(); }
        }

        public override object InitializeLifetimeService() => null;
    }

    // In the web application's AppDomain:

    /// <summary>The HTML of the last request.</summary>
    public static string Html { get; private set; }

    private static string htmlPath;

    /// <summary>Starts a new session, signed in as the user of that login.</summary>
    public static void SignIn(string login)
    {
        AppDomain.CurrentDomain.SetData("ConnectionString", ConnectionString);
        AppDomain.CurrentDomain.SetData("SignedInUser", login);
        session = new HttpSessionStateContainer(Guid.NewGuid().ToString(), new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
            20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
    }

    /// <summary>A GET of the page (path from the web root), or with form ("a=1&amp;b=2") a postback with the hidden fields of the
    /// last request, when it was of the same page; a named handler is called with (page, args) after Load.</summary>
    public static BasePageExtended Request(string path, string query = "", string form = null, string handler = null, EventArgs args = null)
    {
        foreach (Match field in Regex.Matches((form == null || path != htmlPath ? null : Html) ?? "", "id=\"(__VIEWSTATE|__EVENTVALIDATION)\" value=\"([^\"]*)\""))
            form = field.Groups[1].Value + "=" + HttpUtility.UrlEncode(field.Groups[2].Value) + "&" + form;
        var output = new StringWriter();
        var context = new HttpContext(new Worker(path, query, form, output));
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
        Invoke(context, "BeginTimeoutPossible"); // as the host's pipeline does around a page, so that Response.End ends it
        HttpContext.Current = context;
        var page = (BasePageExtended)BuildManager.CreateInstanceFromVirtualPath("~/" + path, typeof(Page));
        if (handler != null)
            page.LoadComplete += (s, e) => Invoke(page, handler, page, args ?? EventArgs.Empty);
        page.ProcessRequest(context);
        context.Response.Flush();
        Html = output.ToString();
        htmlPath = path;
        return page;
    }

    public static object Invoke(object target, string method, params object[] args) => target.GetType().GetMethod(method, Members).Invoke(target, args);

    /// <summary>A field by name (a page's controls are protected fields).</summary>
    public static T Get<T>(object target, string name) => (T)target.GetType().GetField(name, Members).GetValue(target);

    private class Worker : SimpleWorkerRequest
    {
        private readonly byte[] body;

        public Worker(string page, string query, string form, TextWriter output) : base(page, query, output)
        {
            body = form == null ? null : Encoding.UTF8.GetBytes(form);
        }

        public override string GetHttpVerbName() => body == null ? "GET" : "POST";
        public override byte[] GetPreloadedEntityBody() => body;
        public override bool IsEntireEntityBodyIsPreloaded() => true;

        public override string GetKnownRequestHeader(int index) =>
            body != null && index == HeaderContentType ? "application/x-www-form-urlencoded"
            : body != null && index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
    }
}
