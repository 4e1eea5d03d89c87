// Stand-in for the external HTTP servers the product calls (the SMS provider, the uMan HR API, ...):
// one HttpListener on 127.0.0.1 (port 8085, or the first argument) handing each request to the
// routes of the server whose path prefix it starts with. Each server keeps what it is sent and
// answers from it. Adding a server is one routes file and one line in Servers below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>The routes of one stand-in server.</summary>
    public interface IRoutes
    {
        /// <summary>
        /// Answers a request; path is what follows the server's prefix, body the JSON sent (or
        /// null). Returns what goes back as JSON, an int for a bare status code, or null for 404.
        /// </summary>
        object Handle(HttpListenerRequest request, string path, JToken body);
    }

    public static class Program
    {
        /// <summary>The servers by path prefix; each gets the command-line arguments for its own settings.</summary>
        private static Dictionary<string, IRoutes> Servers(string[] args) => new Dictionary<string, IRoutes>
        {
            ["/sms/"] = new SmsRoutes(),
            ["/uman/"] = new UmanRoutes(args),
            ["/unikpeople/"] = new UnikpeopleRoutes(args),
        };

        public static void Main(string[] args)
        {
            int port = args.Length > 0 && !args[0].StartsWith("--") ? int.Parse(args[0]) : 8085;
            Start(port, args);
            Console.WriteLine("Stubs server on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1:port and answers on a background thread until the listener is stopped.</summary>
        public static HttpListener Start(int port, params string[] args)
        {
            var servers = Servers(args);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Answer(listener.GetContext(), servers); } catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, Dictionary<string, IRoutes> servers)
        {
            string path = context.Request.Url.AbsolutePath;
            string text = new StreamReader(context.Request.InputStream).ReadToEnd();
            var server = servers.FirstOrDefault(s => path.StartsWith(s.Key));
            object result;
            try
            {
                result = server.Value?.Handle(context.Request, path.Substring(server.Key.Length), text == "" ? null : JToken.Parse(text));
            }
            catch (Exception)
            {
                result = 400;
            }
            context.Response.StatusCode = result == null ? 404 : result is int code ? code : 200;
            if (context.Response.StatusCode == 200)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        /// <summary>The value of a "--name=value" argument, or the default.</summary>
        public static string Arg(string[] args, string name, string value)
        {
            return args.Where(a => a.StartsWith("--" + name + "=")).Select(a => a.Substring(name.Length + 3)).DefaultIfEmpty(value).First();
        }
    }
}
