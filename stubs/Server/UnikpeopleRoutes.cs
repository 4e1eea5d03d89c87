using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// The Unikpeople API (/unikpeople/): POST auth with the auth code, login and password it was
    /// started with (--unikpeople-auth-code=, --unikpeople-login=, --unikpeople-password=,
    /// "unikpeople" by default) gives a token; POST assiduity and POST extra-hours with that token
    /// keep a JSON array of records, all or none (400 when one lacks a required field); GET
    /// assiduity and GET extra-hours list the records kept.
    /// </summary>
    public class UnikpeopleRoutes : IRoutes
    {
        private static readonly Dictionary<string, string[]> required = new Dictionary<string, string[]>
        {
            ["assiduity"] = new[] { "codigo_entidade", "num_funcionario", "data_inicio", "data_fim" },
            ["extra-hours"] = new[] { "codigo_entidade", "num_funcionario", "data_inicio", "hora_inicio", "hora_fim" },
        };
        private readonly string authCode;
        private readonly string login;
        private readonly string password;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly Dictionary<string, JArray> records = new Dictionary<string, JArray> { ["assiduity"] = new JArray(), ["extra-hours"] = new JArray() };

        public UnikpeopleRoutes(string[] args)
        {
            authCode = Program.Arg(args, "unikpeople-auth-code", "unikpeople");
            login = Program.Arg(args, "unikpeople-login", "unikpeople");
            password = Program.Arg(args, "unikpeople-password", "unikpeople");
        }

        public object Handle(HttpListenerRequest request, string path, JToken body)
        {
            if (request.HttpMethod + " " + path == "POST auth")
            {
                if ((string)body["auth_code"] != authCode || (string)body["login"] != login || (string)body["password"] != password) return 401;
                string token = Guid.NewGuid().ToString();
                tokens.Add(token);
                return new { token };
            }
            if (!records.ContainsKey(path)) return null;
            if (request.HttpMethod == "GET") return records[path];
            if (!tokens.Contains((request.Headers["Authorization"] ?? "").Replace("Bearer ", ""))) return 401;
            if (body.Any(r => required[path].Any(f => string.IsNullOrEmpty((string)r[f])))) return 400;
            foreach (JToken record in body) records[path].Add(record);
            return new { count = body.Count() };
        }
    }
}
