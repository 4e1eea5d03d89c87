using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace track.infrastructure.integration
{
    /// <summary>The uMan HR API: authenticates with a login and lists the employees.</summary>
    public class uManWS
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string url;
        private readonly string login;
        private readonly string password;
        private string token;

        public class uManEmployee
        {
            public string companyToken { get; set; }
            public string departmentId { get; set; }
            public string departmentDescription { get; set; }
            public string employeeId { get; set; }
            public string name { get; set; }
            public DateTime admissionDate { get; set; }
            public DateTime resignationDate { get; set; }
        }

        public uManWS(string url, string login, string password)
        {
            this.url = url.EndsWith("/") ? url : url + "/";
            this.login = login;
            this.password = password;
        }

        /// <summary>Authenticates and keeps the token; false when the API refuses or cannot be reached.</summary>
        public async Task<bool> TestConnection()
        {
            try
            {
                var body = new StringContent(JsonConvert.SerializeObject(new { login, password }), Encoding.UTF8, "application/json");
                var response = await http.PostAsync(url + "authenticate", body);
                if (!response.IsSuccessStatusCode) return false;
                token = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { token = "" }).token;
                return true;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        /// <summary>The employees of the company ("" for all), leaving out those resigned more than the given days ago.</summary>
        public async Task<List<uManEmployee>> GetEmployees(string companyToken, int days)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url + "employees?company=" + Uri.EscapeDataString(companyToken) + "&days=" + days);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await http.SendAsync(request);
            return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<List<uManEmployee>>(await response.Content.ReadAsStringAsync()) : null;
        }
    }
}
