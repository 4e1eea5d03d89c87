using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// The SMS provider (/sms/): POST send (the message gets an id and, delivered at once, a
    /// delivery date), GET messages/{id}, GET incoming (the replies not yet processed), POST
    /// incoming (a test or curl simulates a reply: number, message, createdAt) and PUT
    /// incoming/{id} (dateProcessed, client).
    /// </summary>
    public class SmsRoutes : IRoutes
    {
        private readonly List<JObject> sent = new List<JObject>();
        private readonly List<JObject> incoming = new List<JObject>();

        public object Handle(HttpListenerRequest request, string path, JToken body)
        {
            string[] parts = path.Split('/');
            JObject message = body as JObject;
            switch (request.HttpMethod + " " + parts[0])
            {
                case "POST send":
                    message["id"] = sent.Count + 1;
                    message["dateSend"] = DateTime.Now;
                    sent.Add(message);
                    return message;
                case "GET messages":
                    return sent.FirstOrDefault(m => (string)m["id"] == parts[1]);
                case "GET incoming":
                    return incoming.Where(m => m["dateProcessed"] == null || m["dateProcessed"].Type == JTokenType.Null).ToList();
                case "POST incoming":
                    message["id"] = incoming.Count + 1;
                    message["createdAt"] = message["createdAt"] ?? DateTime.Now;
                    incoming.Add(message);
                    return message;
                case "PUT incoming":
                    JObject found = incoming.FirstOrDefault(m => (string)m["id"] == parts[1]);
                    if (found == null) return null;
                    found["dateProcessed"] = message["dateProcessed"];
                    found["client"] = message["client"];
                    return found;
            }
            return null;
        }
    }
}
