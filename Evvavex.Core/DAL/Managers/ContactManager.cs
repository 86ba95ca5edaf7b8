using System;
using System.Collections.Generic;
using System.Linq;
using Evvavex.Core.DAL.Util;
using Evvavex.Core.Domain;
using Evvavex.Core.Helpers;

namespace Evvavex.Core.DAL.Managers
{
    /// <summary>
    /// Contacts in the local database.
    /// </summary>
    public class ContactManager
    {
        public const string DefaultColorCode = "#FFFFFF|#000000";

        /// <summary>
        /// The sheet's contact fields plus the columns the sync keeps.
        /// </summary>
        public static readonly List<string> Columns = Utility.GetDBColumnNames()
            .Concat(new[] { "contact_UID", "local_UID", "campaign_UID", "is_valid", "soft_delete", "color_code", "created_at", "updated_at" }).ToList();

        /// <summary>
        /// Live contacts in the order of the follow-up query that the render pairs them with: the
        /// same join, filter and order by color_code, then id.
        /// </summary>
        public IEnumerable<contact> GetDataToRender(string connectionString)
        {
            return Database.Query<contact>(connectionString, "SELECT cont.* from contacts as cont left join campaign_contacts as campcont on cont.id = campcont.contact_id where cont.soft_delete = 0  order by cont.color_code, cont.id  ; ");
        }

        public IEnumerable<contact> GetAll(string connectionString)
        {
            return Database.Query<contact>(connectionString, "SELECT * FROM contacts ORDER BY id");
        }

        public IEnumerable<contact> GetAll(string connectionString, string campUID)
        {
            return Database.Query<contact>(connectionString, "SELECT * FROM contacts WHERE campaign_UID = @uid ORDER BY id", "@uid", campUID);
        }

        /// <summary>
        /// Stores contacts from the service: a contact whose contact_UID is already held is
        /// overwritten with the service's copy, any other is added.
        /// </summary>
        public void SaveAll(string connectionString, string campUID, IEnumerable<contact> contacts)
        {
            foreach (contact item in contacts)
            {
                item.campaign_UID = item.campaign_UID ?? campUID;
                item.color_code = string.IsNullOrEmpty(item.color_code) ? DefaultColorCode : item.color_code;
                long? id = GetIdByContactUID(connectionString, item.contact_UID);
                if (id == null)
                {
                    item.id = Database.Insert(connectionString, "contacts", item, Columns);
                }
                else
                {
                    item.id = id.Value;
                    Update(connectionString, item, Columns.Where(c => c != "local_UID" && c != "is_valid"), "is_updated = 0");
                }
            }
        }

        /// <summary>
        /// The local id of the contact with this contact_UID, null when none is held.
        /// </summary>
        public long? GetIdByContactUID(string connectionString, string contactUID)
        {
            return Id(Database.Scalar(connectionString, "SELECT id FROM contacts WHERE contact_UID = @uid", "@uid", contactUID));
        }

        /// <summary>
        /// The oldest unsynced contact with this e-mail, null when there is none.
        /// </summary>
        public long? GetUnsyncedIdByEmail(string connectionString, string email)
        {
            return Id(Database.Scalar(connectionString, "SELECT id FROM contacts WHERE contact_UID IS NULL AND email IS @email ORDER BY id LIMIT 1", "@email", email));
        }

        private static long? Id(object id)
        {
            return id == null ? (long?)null : Convert.ToInt64(id);
        }

        /// <summary>
        /// Writes the named columns of item to its row (by id), plus any extra assignment.
        /// </summary>
        public void Update(string connectionString, contact item, IEnumerable<string> columns, string extra)
        {
            var parameters = new List<object> { "@id", item.id };
            var sets = new List<string>();
            foreach (string column in columns)
            {
                sets.Add(column + " = @" + column);
                parameters.Add("@" + column);
                parameters.Add(Database.ToDb(typeof(contact).GetProperty(column).GetValue(item)));
            }
            if (!string.IsNullOrEmpty(extra))
            {
                sets.Add(extra);
            }
            Database.Execute(connectionString, "UPDATE contacts SET " + string.Join(", ", sets) + " WHERE id = @id", parameters.ToArray());
        }
    }
}
