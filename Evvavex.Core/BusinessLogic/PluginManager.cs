using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.DAL.Util;
using Evvavex.Core.Domain;
using Evvavex.Core.Events;
using Evvavex.Core.Helpers;
using Evvavex.Core.JSON;
using Evvavex.Core.Model;
using Evvavex.Core.Services;

namespace Evvavex.Core.BusinessLogic
{
    /// <summary>
    /// One employee's campaign: its local database, its session with the plugin web service and
    /// the sync between the two.
    /// </summary>
    public class PluginManager
    {
        private DateTime _sessionStart = DateTime.MaxValue;

        public PluginManager(int empId, string campUID)
        {
            EmployeeID = empId;
            CampUID = campUID;
            ConnectionString = Database.ConnectionStringFor(empId, campUID);
        }

        #region properties and events
        public int EmployeeID { get; private set; }
        public string CampUID { get; private set; }
        public string ConnectionString { get; private set; }
        public User UserInfo { get; set; }
        public DateTime LastSyncDateTime { get; set; }
        public bool SyncedProperly { get; set; }
        public List<JsonDnc> DNCsList { get; set; }
        public bool IsLogOut { get; set; }

        /// <summary>
        /// The session token: the signed-in user's, else the one last stored by UpdateUserToken.
        /// </summary>
        public string Token
        {
            get { return UserInfo != null ? UserInfo.Token : GetInfo("user_token"); }
        }

        public event EventHandler<FirstLoginEvent> OnLogin;
        public event EventHandler OnSyncManual;
        #endregion

        #region session
        /// <summary>
        /// Starts the session and raises OnLogin; the sheet counts as valid when the employee type
        /// check passed.
        /// </summary>
        public void NotifyLogin(bool isValidEmployeeType)
        {
            IsLogOut = false;
            _sessionStart = DateTime.UtcNow;
            var handler = OnLogin;
            if (handler != null)
            {
                handler(this, new FirstLoginEvent(isValidEmployeeType));
            }
        }

        /// <summary>
        /// Asks the sheet for a manual sync.
        /// </summary>
        public void SyncManual()
        {
            var handler = OnSyncManual;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool IsActiveSession()
        {
            return !IsLogOut && UserInfo != null && !string.IsNullOrEmpty(UserInfo.Token);
        }

        /// <summary>
        /// True once a sync of this session has been recorded with status 1.
        /// </summary>
        public bool IsActiveSessionSynced()
        {
            return Convert.ToInt64(Database.Scalar(ConnectionString, "SELECT count(*) FROM sync_status WHERE status = 1 AND start_time >= @start",
                "@start", Database.ToDb(_sessionStart))) > 0;
        }

        public void UpdateUserToken(string token)
        {
            SetInfo("user_token", token);
        }

        /// <summary>
        /// The stored last sync time, "0" when there has been none.
        /// </summary>
        public string GetLastSyncTimeFromDB()
        {
            return GetInfo("last_sync") ?? "0";
        }

        public void UpdateLastSyncTime(string syncTime)
        {
            SetInfo("last_sync", syncTime);
        }

        /// <summary>
        /// Takes a stored sync time (UTC) as the point the next fetch starts from; null or "0" (no
        /// sync yet) fetches all.
        /// </summary>
        public void SaveLastSync(string syncTime)
        {
            LastSyncDateTime = string.IsNullOrEmpty(syncTime) || syncTime == "0" ? DateTime.MinValue
                : DateTime.Parse(syncTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        public void SyncStatusInsert(string syncType, DateTime start, DateTime end, int status)
        {
            Database.Execute(ConnectionString, "INSERT INTO sync_status (sync_type, start_time, end_time, status) VALUES (@type, @start, @end, @status)",
                "@type", syncType, "@start", Database.ToDb(start), "@end", Database.ToDb(end), "@status", status);
        }
        #endregion

        #region local contacts
        /// <summary>
        /// Gives every row without one a local UID, which names it to the service until it has a
        /// contact_UID.
        /// </summary>
        public void UpdateLocalUID()
        {
            Database.Execute(ConnectionString, "UPDATE contacts SET local_UID = 'L-' || id WHERE local_UID IS NULL");
        }

        /// <summary>
        /// Synced contacts edited here since they were last sent.
        /// </summary>
        public List<contact> getUpdatedDataFromLocalDB()
        {
            return Database.Query<contact>(ConnectionString, "SELECT * FROM contacts WHERE contact_UID IS NOT NULL AND is_updated = 1 ORDER BY id");
        }

        /// <summary>
        /// Saves the sheet's rows: keys are GetColumnNames entries plus "Contact_UID". A row with a
        /// contact UID updates that contact; a new row updates the unsynced contact with the same
        /// e-mail, which is then checked again, or is added. Columns missing from a row are empty.
        /// </summary>
        public void ConvertLocalExcelDatatoContactAndSave(Dictionary<int, Dictionary<string, object>> excelData)
        {
            List<string> names = Utility.GetColumnNames();
            List<string> columns = Utility.GetDBColumnNames();
            var contactManager = new ContactManager();
            foreach (Dictionary<string, object> row in excelData.Values)
            {
                var item = new contact();
                for (int i = 0; i < names.Count; i++)
                {
                    object value;
                    typeof(contact).GetProperty(columns[i]).SetValue(item, row.TryGetValue(names[i], out value) && value != null ? value.ToString() : null);
                }
                object uid;
                item.contact_UID = row.TryGetValue("Contact_UID", out uid) && uid != null ? uid.ToString() : null;
                item.updated_at = DateTime.UtcNow;
                long? id = item.contact_UID != null
                    ? contactManager.GetIdByContactUID(ConnectionString, item.contact_UID)
                    : contactManager.GetUnsyncedIdByEmail(ConnectionString, item.email);
                if (id != null)
                {
                    item.id = id.Value;
                    contactManager.Update(ConnectionString, item, columns.Concat(new[] { "updated_at" }),
                        item.contact_UID != null ? "is_updated = 1" : "is_valid = 1, soft_delete = 0");
                }
                else if (item.contact_UID == null)
                {
                    item.campaign_UID = CampUID;
                    item.color_code = ContactManager.DefaultColorCode;
                    item.created_at = item.updated_at;
                    Database.Insert(ConnectionString, "contacts", item, ContactManager.Columns);
                }
            }
        }

        /// <summary>
        /// Stores contacts fetched from the service: new ones are added, ones held locally are
        /// overwritten with the service's copy.
        /// </summary>
        public void SaveDataToDb(IQueryable<contact> toWrite, IQueryable<contact> alreadyLocal)
        {
            var contactManager = new ContactManager();
            contactManager.SaveAll(ConnectionString, CampUID, toWrite);
            contactManager.SaveAll(ConnectionString, CampUID, alreadyLocal);
        }

        /// <summary>
        /// Runs a validation query and returns its first column, the contact ids.
        /// </summary>
        public IEnumerable<string> DBValidateQuries(string sql)
        {
            return Database.Rows(ConnectionString, sql).Select(r => Convert.ToString(r[0], CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Rows are (id, value) ordered by value, then id. The first id of each group of equal
        /// values is kept; the later ones are returned as duplicates.
        /// </summary>
        public IEnumerable<string> GetDuplicateIds(string sql)
        {
            var ids = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (object[] row in Database.Rows(ConnectionString, sql))
            {
                if (!seen.Add(Convert.ToString(row[1], CultureInfo.InvariantCulture)))
                {
                    ids.Add(Convert.ToString(row[0], CultureInfo.InvariantCulture));
                }
            }
            return ids;
        }

        /// <summary>
        /// Rows are (id, email, ocid, alternate_email), pairs where one contact's e-mail is
        /// another's alternate e-mail. The later contact of each pair is returned.
        /// </summary>
        public IEnumerable<string> CrossEmailValidation(string sql)
        {
            return Database.Rows(ConnectionString, sql).Select(r => Math.Max(Convert.ToInt64(r[0]), Convert.ToInt64(r[2])).ToString(CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Marks the contacts of a comma-joined id list as invalid; repeats are harmless.
        /// </summary>
        public void UpdateValididty(string ids)
        {
            foreach (string id in ids.Split(',').Select(i => i.Trim()).Where(i => i.Length > 0).Distinct())
            {
                Database.Execute(ConnectionString, "UPDATE contacts SET is_valid = 0 WHERE id = @id", "@id", long.Parse(id, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// New rows that failed validation leave the rendered set once they have been shown; a
        /// later save of the same row brings them back to be checked again.
        /// </summary>
        public void UpdateSoftDelete()
        {
            Database.Execute(ConnectionString, "UPDATE contacts SET soft_delete = 1 WHERE contact_UID IS NULL AND is_valid = 0");
        }

        /// <summary>
        /// True when a given value is on the campaign's DNC list: the e-mail itself, the domain of either
        /// e-mail or of the website, the website, or the company name (case-insensitive). Empty
        /// values are not checked.
        /// </summary>
        public bool ValidateDNC(string email, string alternate_email, string website, string company_name)
        {
            var conditions = new List<string>();
            var parameters = new List<object>();
            Action<string, string, object> add = (condition, name, value) =>
            {
                if (!string.IsNullOrEmpty(value as string))
                {
                    conditions.Add(condition);
                    parameters.Add(name);
                    parameters.Add(((string)value).Trim().ToLowerInvariant());
                }
            };
            add("lower(email) = @email", "@email", email);
            add("lower(email) = @alternate", "@alternate", alternate_email);
            add("lower(website_domain) = @emailDomain", "@emailDomain", Domain(email));
            add("lower(website_domain) = @alternateDomain", "@alternateDomain", Domain(alternate_email));
            add("lower(website) = @website", "@website", website);
            add("lower(website_domain) = @webDomain", "@webDomain", WebsiteDomain(website));
            add("lower(company_name) = @company", "@company", company_name);
            if (conditions.Count == 0)
            {
                return false;
            }
            parameters.Add("@uid");
            parameters.Add(CampUID);
            return Convert.ToInt64(Database.Scalar(ConnectionString, "SELECT count(*) FROM dnc WHERE campaign_UID = @uid AND (" + string.Join(" OR ", conditions) + ")", parameters.ToArray())) > 0;
        }

        /// <summary>
        /// The stored value of one contact column, null when no contact has that UID.
        /// </summary>
        public object getContactValueByContactUID(string dbColumn, string contactUID)
        {
            return Database.Scalar(ConnectionString, "SELECT " + KnownColumn(dbColumn) + " FROM contacts WHERE contact_UID = @uid", "@uid", contactUID);
        }

        /// <summary>
        /// True when any contact already has this address as its e-mail or alternate e-mail.
        /// </summary>
        public bool CheckEmailInDB(string email)
        {
            return Convert.ToInt64(Database.Scalar(ConnectionString, "SELECT count(*) FROM contacts WHERE lower(email) = @email OR lower(alternate_email) = @email",
                "@email", (email ?? "").Trim().ToLowerInvariant())) > 0;
        }

        /// <summary>
        /// Writes one edited value and marks the contact for the next upload.
        /// </summary>
        public void UpdateSingleColumnToContact(string dbColumn, string value, string contactUID)
        {
            Database.Execute(ConnectionString, "UPDATE contacts SET " + KnownColumn(dbColumn) + " = @value, is_updated = 1, updated_at = @now WHERE contact_UID = @uid",
                "@value", value, "@now", Database.ToDb(DateTime.UtcNow), "@uid", contactUID);
        }
        #endregion

        #region service sync
        /// <summary>
        /// Replaces the local DNC list of the campaign with the service's.
        /// </summary>
        public void UpdateDNCs(string campUID)
        {
            var dncs = PluginServiceClient.Get<List<JsonDnc>>("/api/campaigns/" + PluginServiceClient.Query(campUID) + "/dncs", Token);
            new DncManager().ReplaceAll(ConnectionString, campUID, dncs ?? new List<JsonDnc>());
        }

        /// <summary>
        /// Sends edited synced contacts to the service and clears their edit mark.
        /// </summary>
        public void SyncLocalUpdatedDataToServer(List<contact> contacts)
        {
            PluginServiceClient.Send<object>("PUT", CampaignService.ContactsPath(CampUID, EmployeeID), contacts, Token);
            foreach (contact item in contacts)
            {
                Database.Execute(ConnectionString, "UPDATE contacts SET is_updated = 0 WHERE id = @id", "@id", item.id);
            }
        }

        /// <summary>
        /// Sends the new contacts that passed validation and stores the contact UIDs the service
        /// gives them.
        /// </summary>
        public List<contact> getUnsyncedDataFromLocalDB()
        {
            var contacts = Database.Query<contact>(ConnectionString, "SELECT * FROM contacts WHERE contact_UID IS NULL AND is_valid = 1 AND soft_delete = 0 ORDER BY id");
            if (contacts.Count > 0)
            {
                var accepted = PluginServiceClient.Send<List<contact>>("POST", CampaignService.ContactsPath(CampUID, EmployeeID), contacts, Token);
                foreach (contact item in accepted ?? new List<contact>())
                {
                    Database.Execute(ConnectionString, "UPDATE contacts SET contact_UID = @uid WHERE local_UID = @local AND contact_UID IS NULL",
                        "@uid", item.contact_UID, "@local", item.local_UID);
                }
            }
            return contacts;
        }

        /// <summary>
        /// Stores the employee's lead status, follow-up dates, bounce, replies and draft of each
        /// contact held locally.
        /// </summary>
        public void UpdateContactStatusToLocalDB(int empId, string campUID)
        {
            var statuses = PluginServiceClient.Get<List<campaign_contact>>("/api/campaigns/" + PluginServiceClient.Query(campUID) + "/contact-statuses?employee_id=" + empId, Token);
            var contactManager = new ContactManager();
            foreach (campaign_contact status in statuses ?? new List<campaign_contact>())
            {
                long? id = contactManager.GetIdByContactUID(ConnectionString, status.contact_UID);
                if (id != null)
                {
                    status.contact_id = id.Value;
                    Database.Execute(ConnectionString, "DELETE FROM campaign_contacts WHERE contact_id = @id", "@id", status.contact_id);
                    Database.Insert(ConnectionString, "campaign_contacts", status, StatusColumns);
                }
            }
        }

        /// <summary>
        /// Refreshes the campaign's targets, counters and lqps from the service.
        /// </summary>
        public void UpdateCampaign()
        {
            var campaigns = new CampaignService().FetchCampains(this) ?? new List<campaign>();
            new CampaignManager().SaveAll(ConnectionString, campaigns.Where(c => c.campaign_UID == CampUID).AsQueryable());
        }
        #endregion

        #region helpers
        private static readonly string[] StatusColumns =
        {
            "contact_id", "lead_status", "inital_contact", "first_followup", "second_followup", "third_followup", "fourth_followup",
            "fifth_followup", "sixth_followup", "seventh_followup", "eighth_followup", "ninth_followup", "tenth_followup",
            "eleventh_followup", "bounce", "first_reponse", "second_reponse", "draft_UID"
        };

        private string GetInfo(string key)
        {
            return (string)Database.Scalar(ConnectionString, "SELECT value FROM plugin_info WHERE key = @key", "@key", key);
        }

        private void SetInfo(string key, string value)
        {
            Database.Execute(ConnectionString, "INSERT OR REPLACE INTO plugin_info (key, value) VALUES (@key, @value)", "@key", key, "@value", value);
        }

        /// <summary>
        /// Column names cannot be parameters, so only the sheet's contact columns are accepted.
        /// </summary>
        private static string KnownColumn(string dbColumn)
        {
            if (!Utility.GetDBColumnNames().Contains(dbColumn))
            {
                throw new ArgumentException("Unknown contact column: " + dbColumn);
            }
            return dbColumn;
        }

        private static string Domain(string email)
        {
            int at = (email ?? "").IndexOf('@');
            return at < 0 ? null : email.Substring(at + 1);
        }

        /// <summary>
        /// "https://www.example.com/about" gives "example.com".
        /// </summary>
        private static string WebsiteDomain(string website)
        {
            if (string.IsNullOrEmpty(website))
            {
                return null;
            }
            string host = website.Trim().ToLowerInvariant();
            int scheme = host.IndexOf("//", StringComparison.Ordinal);
            host = scheme < 0 ? host : host.Substring(scheme + 2);
            host = host.StartsWith("www.", StringComparison.Ordinal) ? host.Substring(4) : host;
            int slash = host.IndexOf('/');
            return slash < 0 ? host : host.Substring(0, slash);
        }
        #endregion
    }
}
