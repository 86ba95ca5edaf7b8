/*
 * Builds each request from the PluginServiceUrl setting plus a caller-supplied path, attaches a
 * bearer token when one is given, and deserializes the JSON reply into the requested type. Get is
 * Send with GET and no body. IsUnauthorized separates a 401 from other WebExceptions, and Query
 * escapes values placed in paths and query strings.
 */
using System;
using System.Net;
using System.Text;
using Evvavex.Core.Configuration;
using Newtonsoft.Json;

namespace Evvavex.Core.Services
{
    /// <summary>
    /// JSON over HTTP to the plugin web service at the PluginServiceUrl setting. Failures reach
    /// the caller as WebException.
    /// </summary>
    internal static class PluginServiceClient
    {
        public static T Get<T>(string path, string token)
        {
            return Send<T>("GET", path, null, token);
        }

        public static T Send<T>(string method, string path, object body, string token)
        {
            // A new WebClient for each call, disposed at the end, so headers never carry over
            // between requests.
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                // A null or empty token sends no Authorization header; Login and
                // IsValidEmployeeType pass null.
                if (!string.IsNullOrEmpty(token))
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                }
                string url = CoreSettings.PluginServiceUrl + path;
                string reply;
                if (method == "GET")
                {
                    reply = client.DownloadString(url);
                }
                else
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    reply = client.UploadString(url, method, JsonConvert.SerializeObject(body));
                }
                return JsonConvert.DeserializeObject<T>(reply);
            }
        }

        public static bool IsUnauthorized(WebException ex)
        {
            var response = ex.Response as HttpWebResponse;
            // False when the exception carries no HTTP response, as with a timeout or a name
            // lookup failure.
            return response != null && response.StatusCode == HttpStatusCode.Unauthorized;
        }

        public static string Query(string value)
        {
            // Null becomes an empty string, so a null UID gives an empty path segment such as
            // /api/campaigns//contacts.
            return Uri.EscapeDataString(value ?? "");
        }
    }
}
