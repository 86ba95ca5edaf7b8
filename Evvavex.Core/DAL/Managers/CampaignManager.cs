using System.Linq;
using Evvavex.Core.DAL.Interfaces.Managers;
using Evvavex.Core.DAL.Util;
using Evvavex.Core.Domain;

namespace Evvavex.Core.DAL.Managers
{
    /// <summary>
    /// Campaigns with their lqps in the local database. Saving a campaign also saves the contacts
    /// and the DNC list it carries.
    /// </summary>
    public class CampaignManager : ICampaignManager
    {
        private static readonly string[] CampaignColumns =
        {
            "id", "campaign_UID", "campaign_name", "account_name", "status", "launch_date", "created_by", "updated_by",
            "created_at", "updated_at", "campaigner_target", "researcher_target", "weekly_target", "number_of_contacts",
            "current_contact_created", "weekly_contact_created", "lead", "hot", "cold", "negative", "bounced", "not_contacted"
        };

        private static readonly string[] LqpColumns =
        {
            "id", "campaign_id", "solution_market", "region", "target_industries", "decision_makers", "target_list",
            "revenue_min", "revenue_max", "pseudo_name", "created_at", "updated_at"
        };

        /// <summary>
        /// Replaces each campaign (by campaign_UID) and its lqps, then stores its contacts and
        /// replaces its DNC list when it carries one.
        /// </summary>
        public void SaveAll(string connectionString, IQueryable<campaign> campaigns)
        {
            foreach (campaign item in campaigns)
            {
                Database.Execute(connectionString, "DELETE FROM campaigns WHERE campaign_UID = @uid OR id = @id", "@uid", item.campaign_UID, "@id", item.id);
                Database.Execute(connectionString, "DELETE FROM lqps WHERE campaign_id = @id", "@id", item.id);
                Database.Insert(connectionString, "campaigns", item, CampaignColumns);
                foreach (lqp profile in item.lqps ?? Enumerable.Empty<lqp>())
                {
                    profile.campaign_id = item.id;
                    Database.Execute(connectionString, "DELETE FROM lqps WHERE id = @id", "@id", profile.id);
                    Database.Insert(connectionString, "lqps", profile, LqpColumns);
                }
                if (item.contacts != null && item.contacts.Count > 0)
                {
                    new ContactManager().SaveAll(connectionString, item.campaign_UID, item.contacts);
                }
                if (item.dncs != null)
                {
                    new DncManager().ReplaceAll(connectionString, item.campaign_UID, item.dncs);
                }
            }
        }

        /// <summary>
        /// The campaign with its lqps, or null when it is not stored.
        /// </summary>
        public campaign GetByCampaignId(string connectionString, string campUID)
        {
            var found = Database.Query<campaign>(connectionString, "SELECT * FROM campaigns WHERE campaign_UID = @uid", "@uid", campUID).FirstOrDefault();
            if (found != null)
            {
                found.lqps = Database.Query<lqp>(connectionString, "SELECT * FROM lqps WHERE campaign_id = @id ORDER BY id", "@id", found.id);
            }
            return found;
        }
    }
}
