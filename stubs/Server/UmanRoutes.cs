using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// The uMan HR API (/uman/): POST authenticate with the login and password it was started with
    /// (--uman-login=, --uman-password=, "uman" by default) gives a token; GET employees with that
    /// token lists the employees (?company= keeps that companyToken, ?days= leaves out those who
    /// resigned longer ago); POST employees loads the list (a JSON array), as does a JSON file
    /// given as --uman-employees=path.
    /// </summary>
    public class UmanRoutes : IRoutes
    {
        private readonly string login;
        private readonly string password;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private JArray employees = new JArray();

        public UmanRoutes(string[] args)
        {
            login = Program.Arg(args, "uman-login", "uman");
            password = Program.Arg(args, "uman-password", "uman");
            string file = Program.Arg(args, "uman-employees", "");
            if (file != "") employees = JArray.Parse(File.ReadAllText(file));
        }

        public object Handle(HttpListenerRequest request, string path, JToken body)
        {
            switch (request.HttpMethod + " " + path)
            {
                case "POST authenticate":
                    if ((string)body["login"] != login || (string)body["password"] != password) return 401;
                    string token = Guid.NewGuid().ToString();
                    tokens.Add(token);
                    return new { token };
                case "POST employees":
                    employees = (JArray)body;
                    return new { count = employees.Count };
                case "GET employees":
                    if (!tokens.Contains((request.Headers["Authorization"] ?? "").Replace("Bearer ", ""))) return 401;
                    string company = request.QueryString["company"] ?? "";
                    DateTime since = DateTime.Today.AddDays(-int.Parse(request.QueryString["days"] ?? "0"));
                    // A resignation not after the admission is no resignation.
                    return employees.Where(e => (company == "" || (string)e["companyToken"] == company)
                        && (e["resignationDate"] == null || (DateTime)e["resignationDate"] <= (DateTime)e["admissionDate"] || (DateTime)e["resignationDate"] >= since)).ToList();
            }
            return null;
        }
    }
}
