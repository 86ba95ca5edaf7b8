// Stand-in for the plugin web service: HttpListener host, routing, bearer-token check and request logging.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PluginService
{
    public sealed class PluginServiceHost : IDisposable
    {
        private readonly DataStore store;
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;
        private volatile bool stopping;

        public PluginServiceHost(string dataFile, int port)
        {
            store = new DataStore(dataFile);
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "PluginServiceHost" };
            thread.Start();
        }

        public void Dispose()
        {
            if (stopping) return;
            stopping = true;
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            if (thread != null && thread != Thread.CurrentThread) thread.Join(2000);
        }

        private void Loop()
        {
            while (!stopping)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { if (stopping) return; continue; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            int status;
            object reply;
            try
            {
                status = Route(request, path, out reply);
            }
            catch (JsonException ex) { status = 400; reply = Message("Bad JSON: " + ex.Message); }
            catch (Exception ex) { status = 500; reply = Message(ex.Message); }
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " " + status);
            try
            {
                var text = reply as string ?? JsonConvert.SerializeObject(reply);
                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = (reply is string ? "text/plain" : "application/json") + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex) { Console.WriteLine("reply failed: " + ex.Message); }
        }

        private static readonly string[] CampaignRoutes =
        {
            "GET ", "POST access-code", "GET contacts", "POST contacts", "PUT contacts", "GET contact-statuses", "GET dncs"
        };

        private static JObject Message(string text) { return new JObject { ["message"] = text }; }

        private static string Body(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        private static JToken Json(HttpListenerRequest request)
        {
            var text = Body(request);
            if (string.IsNullOrWhiteSpace(text)) return JValue.CreateNull();
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            const string prefix = "Bearer ";
            return header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                && store.IsTokenValid(header.Substring(prefix.Length).Trim());
        }

        private int Route(HttpListenerRequest request, string path, out object reply)
        {
            var method = request.HttpMethod.ToUpperInvariant();
            var query = request.QueryString;
            var employeeId = DataStore.Num(query["employee_id"]);
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++) parts[i] = Uri.UnescapeDataString(parts[i]);

            if (path == "" && method == "GET") { reply = "ok"; return 200; }
            if ((path == "/notify" || path == "/sessions") && method == "POST")
            {
                var body = Body(request);
                Console.WriteLine("bugsnag report: " + (body.Length > 200 ? body.Substring(0, 200) : body));
                reply = new JObject();
                return 200;
            }
            if (path == "/api/login" && method == "POST")
            {
                var body = Json(request);
                var result = store.Login(DataStore.Str(body as JObject, "email"), DataStore.Str(body as JObject, "password"));
                reply = (object)result ?? Message("Email/Password Wrong");
                return result == null ? 401 : 200;
            }
            if (path == "/api/employee-type" && method == "GET")
            {
                reply = new JObject { ["is_valid"] = store.EmployeeTypeMatches(employeeId, DataStore.Num(query["user_id"])) };
                return 200;
            }
            var uid = parts.Length > 2 ? parts[2] : null;
            var action = method + " " + (parts.Length == 4 ? parts[3] : parts.Length == 3 ? "{uid}" : "");
            var known = parts.Length >= 2 && parts.Length <= 4 && parts[0] == "api" && parts[1] == "campaigns"
                && Array.IndexOf(CampaignRoutes, action) >= 0;
            if (!known) { reply = Message("Not found: " + method + " " + path); return 404; }
            if (!Authorized(request)) { reply = Message("Unauthorized: missing or unknown bearer token"); return 401; }

            switch (action)
            {
                case "GET ":
                    reply = store.Campaigns();
                    return 200;
                case "POST access-code":
                    reply = store.CheckAccessCode(uid, DataStore.Str(Json(request) as JObject, "access_code"));
                    return 200;
                case "GET contacts":
                    reply = store.Contacts(uid, employeeId, DataStore.Date(query["since"]),
                        !string.Equals(query["login"], "false", StringComparison.OrdinalIgnoreCase));
                    return 200;
                case "POST contacts":
                    reply = store.AddContacts(uid, employeeId, Json(request) as JArray ?? new JArray());
                    return 200;
                case "PUT contacts":
                    reply = new JObject { ["updated"] = store.UpdateContacts(uid, employeeId, Json(request) as JArray ?? new JArray()) };
                    return 200;
                case "GET contact-statuses":
                    reply = store.Statuses(uid, employeeId);
                    return 200;
                case "GET dncs":
                    reply = store.Dncs(uid);
                    return 200;
            }
            reply = Message("Not found: " + method + " " + path);
            return 404;
        }
    }
}
