/*
 * Reads and replaces one campaign's do-not-contact rows in the local SQLite database through
 * Database, keyed on campaign_UID.
 */
using System.Collections.Generic;
using System.Linq;
using Evvavex.Core.DAL.Interfaces.Managers;
using Evvavex.Core.DAL.Util;
using Evvavex.Core.Domain;
using Evvavex.Core.JSON;

namespace Evvavex.Core.DAL.Managers
{
    /// <summary>
    /// The campaign's do-not-contact list in the local database.
    /// </summary>
    public class DncManager : IDncManager
    {
        public IQueryable<dnc> GetAll(string connectionString, string campUID)
        {
            // The rows are read into a list before AsQueryable, so any further query runs in
            // memory, not against the database.
            return Database.Query<dnc>(connectionString, "SELECT * FROM dnc WHERE campaign_UID = @uid ORDER BY id", "@uid", campUID).AsQueryable();
        }

        /// <summary>
        /// Replaces the campaign's list with the given one.
        /// </summary>
        public void ReplaceAll(string connectionString, string campUID, IEnumerable<JsonDnc> dncs)
        {
            // Every row of this campaign is cleared first, so an empty sequence leaves it with no
            // DNC entries; other campaigns' rows stay.
            Database.Execute(connectionString, "DELETE FROM dnc WHERE campaign_UID = @uid", "@uid", campUID);
            foreach (JsonDnc item in dncs)
            {
                // Each entry gets its own statement and connection; website_domain is stored as
                // given, not derived from website.
                Database.Execute(connectionString,
                    "INSERT INTO dnc (campaign_UID, contact_name, company_name, email, website, website_domain) VALUES (@uid, @name, @company, @email, @website, @domain)",
                    "@uid", campUID, "@name", item.contact_name, "@company", item.company_name, "@email", item.email,
                    "@website", item.website, "@domain", item.website_domain);
            }
        }
    }
}
