using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace track.infrastructure.notifications
{
    /// <summary>The SMS provider's HTTP API: send, delivery status, incoming messages.</summary>
    public static class SmsService
    {
        /// <summary>
        /// One client is shared by every call, so connections are reused instead of opened per
        /// request.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();

        public class SmsMessageOut
        {
            public int id { get; set; }
            public string number { get; set; }
            public string message { get; set; }
            public string client { get; set; }
            public DateTime? dateSend { get; set; }
        }

        public class SmsMessageIn
        {
            public int id { get; set; }
            public string number { get; set; }
            public string message { get; set; }
            public DateTime? createdAt { get; set; }
            public DateTime? dateProcessed { get; set; }
            public string client { get; set; }
        }

        /// <summary>Sends the SMS; on success id is the provider's message id.</summary>
        public static bool SendSMS(string baseUrl, string number, string message, string client, ref int id)
        {
            var response = Send(HttpMethod.Post, baseUrl + "send", new SmsMessageOut { number = number, message = message, client = client });
            // On failure id is left unchanged, so callers must check the result before using it.
            if (!response.IsSuccessStatusCode) return false;
            id = Read<SmsMessageOut>(response).id;
            return true;
        }

        public static SmsMessageOut GetMessageOut(string baseUrl, int id)
        {
            // Read throws on a non-success status, so this and GetMessagesIn never return a result
            // for a failed request.
            return Read<SmsMessageOut>(Send(HttpMethod.Get, baseUrl + "messages/" + id, null));
        }

        /// <summary>The incoming messages not yet processed.</summary>
        public static List<SmsMessageIn> GetMessagesIn(string baseUrl)
        {
            return Read<List<SmsMessageIn>>(Send(HttpMethod.Get, baseUrl + "incoming", null));
        }

        public static bool UpdateMessageIn(string baseUrl, SmsMessageIn message)
        {
            // The id goes in the URL, and the whole message, id included, is sent as the body.
            return Send(HttpMethod.Put, baseUrl + "incoming/" + message.id, message).IsSuccessStatusCode;
        }

        private static HttpResponseMessage Send(HttpMethod method, string url, object body)
        {
            var request = new HttpRequestMessage(method, url);
            // GET calls pass null and so send no content.
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Blocks the calling thread until the response arrives.
            return http.SendAsync(request).GetAwaiter().GetResult();
        }

        private static T Read<T>(HttpResponseMessage response)
        {
            // Throws HttpRequestException on a non-success status before the body is read.
            return JsonConvert.DeserializeObject<T>(response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }
    }
}
