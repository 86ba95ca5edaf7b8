// Stand-in for the plugin web service: in-memory data (loaded from the JSON data file) and the work behind each route.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PluginService
{
    internal sealed class DataStore
    {
        // The string fields of a contact that clients send and the service stores.
        internal static readonly string[] ContactFields =
        {
            "first_name", "last_name", "email", "alternate_email", "title", "department", "contact_number",
            "fax_number", "website", "company_name", "revenue", "team_size", "bed_count", "aum", "type",
            "specialties", "vertical", "domain1", "domain2", "founded_year", "company_source", "contact_source",
            "address", "city", "state", "zip", "country"
        };

        private const string DefaultColor = "#FFFFFF|#000000";
        private readonly object gate = new object();
        private readonly List<JObject> users, campaigns, contacts, statuses, dncs;
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();

        public DataStore(string dataFile)
        {
            JObject root;
            using (var reader = new JsonTextReader(new StreamReader(dataFile)) { DateParseHandling = DateParseHandling.None })
                root = JObject.Load(reader);
            users = List(root, "users");
            campaigns = List(root, "campaigns");
            contacts = List(root, "contacts");
            statuses = List(root, "campaign_contacts");
            dncs = List(root, "dncs");
            foreach (var c in contacts) Normalize(c);
        }

        private static List<JObject> List(JObject root, string name)
        {
            var arr = root[name] as JArray;
            return arr == null ? new List<JObject>() : arr.OfType<JObject>().ToList();
        }

        // ---- helpers -------------------------------------------------------------------------

        internal static string Str(JToken t, string name)
        {
            var v = t?[name];
            return v == null || v.Type == JTokenType.Null ? null : v.ToString();
        }

        internal static double? Num(string text)
        {
            double d;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : (double?)null;
        }

        internal static DateTime? Date(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            DateTime d;
            text = text.Trim();
            if (text.Contains("T")) text = text.Replace(' ', '+'); // a '+' offset decoded from a query string
            return DateTime.TryParse(text, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d) ? d : (DateTime?)null;
        }

        private static JToken Val(string text) { return text == null ? JValue.CreateNull() : new JValue(text); }

        private static string Now() { return DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture); }

        private static bool SameNumber(JToken a, double? b)
        {
            var n = Num(a?.Type == JTokenType.Null ? null : a?.ToString());
            return n.HasValue && b.HasValue && n.Value == b.Value;
        }

        private static JToken Id(double? id)
        {
            if (!id.HasValue) return 0;
            return id.Value == Math.Floor(id.Value) ? new JValue((long)id.Value) : new JValue(id.Value);
        }

        private static void Normalize(JObject c)
        {
            foreach (var f in ContactFields) c[f] = Val(Str(c, f)); // numbers become text, missing become null
            if (string.IsNullOrEmpty(Str(c, "color_code"))) c["color_code"] = DefaultColor;
            if (c["updated_by"] == null) c["updated_by"] = 0;
        }

        private JObject FindCampaign(string uid)
        {
            return campaigns.FirstOrDefault(c => Str(c, "campaign_UID") == uid);
        }

        private List<JObject> ContactsOf(string uid)
        {
            return contacts.Where(c => Str(c, "campaign_UID") == uid).ToList();
        }

        private JObject FindUser(double? employeeId)
        {
            return users.FirstOrDefault(u => SameNumber(u["employee_id"], employeeId));
        }

        // ---- routes --------------------------------------------------------------------------

        public JObject Login(string email, string password)
        {
            lock (gate)
            {
                var user = users.FirstOrDefault(u => string.Equals(Str(u, "email"), email, StringComparison.OrdinalIgnoreCase));
                if (user == null || password == null || Str(user, "password") != password) return null;
                var token = Guid.NewGuid().ToString();
                tokens[token] = user;
                return new JObject
                {
                    ["Token"] = token, ["EmployeeId"] = user["employee_id"], ["Name"] = Str(user, "name"),
                    ["Email"] = Str(user, "email"), ["Type"] = Str(user, "type")
                };
            }
        }

        public bool IsTokenValid(string token)
        {
            lock (gate) return token != null && tokens.ContainsKey(token);
        }

        public bool EmployeeTypeMatches(double? employeeId, double? userId)
        {
            lock (gate)
            {
                var employee = FindUser(employeeId);
                var user = FindUser(userId);
                return employee != null && user != null && Str(employee, "type") == Str(user, "type");
            }
        }

        public JObject CheckAccessCode(string uid, string code)
        {
            lock (gate)
            {
                var campaign = FindCampaign(uid);
                string valid = "False", message;
                if (campaign == null) message = "Campaign not found";
                else if (code == null || Str(campaign, "access_code") != code) message = "Access code is not valid";
                else { valid = "True"; message = "Access code accepted"; }
                return new JObject { ["is_valid"] = valid, ["message"] = message };
            }
        }

        public JArray Campaigns()
        {
            lock (gate)
            {
                var now = DateTime.UtcNow;
                var today = now.Date;
                var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                var result = new JArray();
                foreach (var campaign in campaigns)
                {
                    var uid = Str(campaign, "campaign_UID");
                    var own = ContactsOf(uid);
                    var uids = new HashSet<string>(own.Select(x => Str(x, "contact_UID")).Where(u => u != null));
                    var rows = statuses.Where(s => uids.Contains(Str(s, "contact_UID") ?? "")).ToList();
                    Func<Func<string, bool>, int> count = test => rows.Count(r => test(Str(r, "lead_status") ?? ""));
                    var contacted = new HashSet<string>(rows
                        .Where(r => !string.IsNullOrEmpty(Str(r, "lead_status")) && Str(r, "lead_status") != "0")
                        .Select(r => Str(r, "contact_UID")));

                    var c = (JObject)campaign.DeepClone();
                    c.Remove("access_code");
                    if (!(c["lqps"] is JArray)) c["lqps"] = new JArray();
                    c["contacts"] = new JArray();
                    c["campaign_contacts"] = new JArray();
                    c["dncs"] = Dncs(uid);
                    c["number_of_contacts"] = own.Count;
                    c["current_contact_created"] = own.Count(x => Date(Str(x, "created_at")) >= today);
                    c["weekly_contact_created"] = own.Count(x => Date(Str(x, "created_at")) >= monday);
                    c["hot"] = count(s => s == "2");
                    c["cold"] = count(s => s == "5");
                    c["negative"] = count(s => s == "4");
                    c["lead"] = count(s => { int n; return int.TryParse(s, out n) && n >= 6 && n <= 17; });
                    c["bounced"] = rows.Count(r => !string.IsNullOrEmpty(Str(r, "bounce")));
                    c["not_contacted"] = uids.Count(u => !contacted.Contains(u));
                    result.Add(c);
                }
                return result;
            }
        }

        public JArray Contacts(string uid, double? employeeId, DateTime? since, bool login)
        {
            lock (gate)
            {
                var result = new JArray();
                foreach (var c in ContactsOf(uid))
                {
                    if (since.HasValue && !(Date(Str(c, "updated_at")) > since.Value)) continue;
                    if (!login && employeeId.HasValue && SameNumber(c["updated_by"], employeeId)) continue;
                    var copy = (JObject)c.DeepClone();
                    copy["soft_delete"] = 0;
                    copy["is_valid"] = 1;
                    result.Add(copy);
                }
                return result;
            }
        }

        public JArray AddContacts(string uid, double? employeeId, JArray body)
        {
            lock (gate)
            {
                var result = new JArray();
                foreach (var item in body.OfType<JObject>())
                {
                    var now = Now();
                    var c = new JObject { ["campaign_UID"] = uid, ["contact_UID"] = "C-" + Guid.NewGuid().ToString("N") };
                    foreach (var f in ContactFields) c[f] = Val(Str(item, f));
                    c["color_code"] = Val(Str(item, "color_code"));
                    c["created_at"] = now;
                    c["updated_at"] = now;
                    c["updated_by"] = Id(employeeId);
                    Normalize(c);
                    contacts.Add(c);
                    result.Add(new JObject { ["local_UID"] = item["local_UID"], ["contact_UID"] = c["contact_UID"] });
                }
                return result;
            }
        }

        public int UpdateContacts(string uid, double? employeeId, JArray body)
        {
            lock (gate)
            {
                int updated = 0;
                foreach (var item in body.OfType<JObject>())
                {
                    var key = Str(item, "contact_UID");
                    var c = contacts.FirstOrDefault(x => key != null && Str(x, "contact_UID") == key && Str(x, "campaign_UID") == uid);
                    if (c == null) continue;
                    foreach (var f in ContactFields) c[f] = Val(Str(item, f));
                    c["updated_at"] = Now();
                    c["updated_by"] = Id(employeeId);
                    updated++;
                }
                return updated;
            }
        }

        public JArray Statuses(string uid, double? employeeId)
        {
            lock (gate)
            {
                var uids = new HashSet<string>(ContactsOf(uid).Select(c => Str(c, "contact_UID") ?? ""));
                return new JArray(statuses
                    .Where(s => uids.Contains(Str(s, "contact_UID") ?? "") && SameNumber(s["employee_id"], employeeId))
                    .Select(s => s.DeepClone()));
            }
        }

        public JArray Dncs(string uid)
        {
            lock (gate)
            {
                var names = new[] { "contact_name", "company_name", "email", "website", "website_domain" };
                return new JArray(dncs.Where(d => Str(d, "campaign_UID") == uid)
                    .Select(d => new JObject(names.Select(n => new JProperty(n, Str(d, n))))));
            }
        }
    }
}
