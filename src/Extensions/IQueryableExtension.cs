/*
 * Copies rows from data-layer queries into plain lists. Campaigns become add-in model objects and
 * do-not-contact rows become JSON objects, each converted one by one while the query is
 * enumerated. A generic helper also bulk-adds a sequence to any collection. The methods share only
 * a logger and need no call order. Each query runs inside its method's try block, because
 * enumerating the IQueryable is what executes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Model;
using System.Collections;
using System.Reflection;
using log4net;

namespace LorleRix.Extensions
{
    /// <summary>
    /// Conversions from the Evvavex.Core data layer into add-in model and JSON types. On any
    /// failure they log and return null or do nothing, never rethrowing.
    /// </summary>
    public static class IQueryableExtension
    {
        /// <summary>
        /// One logger for the class, named after its type and used by every catch block below.
        /// </summary>
        static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// convert list of data in DB querable to list of model classes
        /// </summary>
        public static List<Campaign> ToCampaigns(this IQueryable<Evvavex.Core.Domain.campaign> campaignsList)
        {
            try
            {
                // The foreach runs the query against the store, so a connection or query error
                // surfaces during enumeration. The caller then gets null rather than the campaigns
                // converted so far.
                List<Campaign> campaigns = new List<Campaign>();
                foreach (Evvavex.Core.Domain.campaign campaign in campaignsList)
                {

                    // Fields are copied one to one under the same names. IsCurrent is the only
                    // value not taken from the row, and every converted campaign starts with it
                    // set to false.
                    Campaign c = new Campaign
                    {
                        account_name = campaign.account_name,
                        bounced = campaign.bounced,
                        id = campaign.id,
                        campaign_name = campaign.campaign_name,
                        cold = campaign.cold,
                        created_at = campaign.created_at,
                        campaigner_target = campaign.campaigner_target,
                        campaign_contacts = campaign.campaign_contacts,
                        contacts = campaign.contacts,
                        created_by = campaign.created_by,
                        current_contact_created = campaign.current_contact_created,
                        IsCurrent = false,
                        lqps = campaign.lqps,
                        researcher_target = campaign.researcher_target,
                        status = campaign.status,
                        updated_by = campaign.updated_by,
                        weekly_contact_created = campaign.weekly_contact_created,
                        launch_date = campaign.launch_date,
                        lead = campaign.lead,
                        negative = campaign.negative,
                        not_contacted = campaign.not_contacted,
                        hot = campaign.hot,
                        number_of_contacts = campaign.number_of_contacts,
                        updated_at = campaign.updated_at,
                        weekly_target = campaign.weekly_target,
                        campaign_UID = campaign.campaign_UID                        
                    };
                    campaigns.Add(c);
                }
                return campaigns;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in IQueryableExtension Calss ToCampaigns method : \r\n" + ex);
                return null;
            }
        }

        /// <summary>
        /// Takes the List&lt;T&gt;.AddRange path when the destination really is a List&lt;T&gt;,
        /// and otherwise adds items one at a time. In that fallback, items added before a failure
        /// stay in the destination, since the error is only logged.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> source)
        {
            try
            {
                List<T> list = destination as List<T>;
                if (list != null)
                {
                    list.AddRange(source);
                }
                else
                {
                    foreach (T item in source)
                    {
                        destination.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in IQueryableExtension Calss AddRange method : \r\n" + ex);
            }
        }

        /// <summary>
        /// convert list of dnc data in DB querable to json list of dnc data
        /// </summary>
        /// <param name="dncList"></param>
        public static List<Evvavex.Core.JSON.JsonDnc> ToJSONdnc(this IQueryable<Evvavex.Core.Domain.dnc> dncList)
        {
            try
            {
                List<Evvavex.Core.JSON.JsonDnc> jsonDncList = new List<Evvavex.Core.JSON.JsonDnc>();
                // Only the five company, contact and web fields go into each JSON object. As with
                // ToCampaigns, a failure while the query runs returns null, not the items
                // converted so far.
                foreach (Evvavex.Core.Domain.dnc dnc in dncList)
                {
                    Evvavex.Core.JSON.JsonDnc jsonDnc = new Evvavex.Core.JSON.JsonDnc()
                    {
                        company_name = dnc.company_name,
                        contact_name = dnc.contact_name,
                        email = dnc.email,
                        website = dnc.website,
                        website_domain = dnc.website_domain
                    };
                    jsonDncList.Add(jsonDnc);
                }
                return jsonDncList;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in IQueryableExtension Calss AddRange method : \r\n" + ex);
                return null;
            }
        }
    }
}
