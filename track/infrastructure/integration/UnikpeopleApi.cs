using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using track.application;

namespace track.infrastructure.integration
{
    /// <summary>
    /// Client of the Unikpeople HR API: posts the auth code, login and password to the auth URL for
    /// a token, then posts the records as JSON to {apiUrl}/assiduity and {apiUrl}/extra-hours.
    /// </summary>
    public class UnikpeopleApi
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string authUrl;
        private readonly string apiUrl;
        private readonly object credentials;
        private string token;

        public UnikpeopleApi(ApplicationLogic logic, string authUrl, string apiUrl, string authCode, string login, string password)
        {
            this.authUrl = authUrl;
            this.apiUrl = apiUrl;
            credentials = new { auth_code = authCode, login, password };
        }

        public class UnikpeopleAssiduityRecord
        {
            public string codigo_entidade { get; set; }
            public string num_funcionario { get; set; }
            public string data_inicio { get; set; }
            public string data_fim { get; set; }
            public string hora_inicio { get; set; }
            public string hora_fim { get; set; }
            public string codigo { get; set; }
            public decimal quantidade { get; set; }
            public int qnt_subsidios { get; set; }
        }

        public class UnikpeopleExtraHourRecord
        {
            public string codigo_entidade { get; set; }
            public string num_funcionario { get; set; }
            public string data_inicio { get; set; }
            public string hora_inicio { get; set; }
            public string hora_fim { get; set; }
            public string tipo { get; set; }
            public decimal quantidade { get; set; }
            public int qnt_subsidios { get; set; }
        }

        /// <summary>Authenticates and keeps the token; false when refused or unreachable.</summary>
        public async Task<bool> TestConnectionAsync()
        {
            var (ok, text) = await PostAsync(authUrl, credentials);
            token = ok ? (string)JObject.Parse(text)["token"] : null;
            return !string.IsNullOrEmpty(token);
        }

        public async Task<(bool success, string error)> PostAssiduityAsync(List<UnikpeopleAssiduityRecord> records)
        {
            var (ok, text) = await PostAsync(apiUrl + "/assiduity", records);
            return (ok, ok ? null : text);
        }

        public async Task<(bool success, string error)> PostExtraHoursAsync(List<UnikpeopleExtraHourRecord> records)
        {
            var (ok, text) = await PostAsync(apiUrl + "/extra-hours", records);
            return (ok, ok ? null : text);
        }

        private async Task<(bool, string)> PostAsync(string url, object body)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
                };
                if (token != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                using (var response = await http.SendAsync(request))
                {
                    string text = await response.Content.ReadAsStringAsync();
                    return (response.IsSuccessStatusCode, response.IsSuccessStatusCode ? text : (int)response.StatusCode + " " + text);
                }
            }
            catch (HttpRequestException ex)
            {
                return (false, ex.Message);
            }
        }
    }
}
