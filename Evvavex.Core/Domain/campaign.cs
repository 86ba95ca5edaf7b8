/*
 * Plain data classes for a campaign and what hangs off it: lead qualification profiles, contacts,
 * per-contact tracking rows and do-not-contact entries. CampaignService fills campaign and contact
 * lists straight from the plugin service's JSON, so property names follow the wire and table names
 * rather than C# style. A campaign carries its children as lists, while contact and dnc carry a
 * campaign_UID and lqp a campaign_id of their own. The classes hold no logic or validation.
 */
using System;
using System.Collections.Generic;
using Evvavex.Core.JSON;

namespace Evvavex.Core.Domain
{
    /// <summary>
    /// A campaign with its targets, its counters, its lead qualification profiles and its DNC
    /// list, as the plugin service sends it and the campaigns table holds it.
    /// </summary>
    public class campaign
    {
        /// <summary>
        /// campaign_UID, not this id, is what CampaignService.ContactsPath puts in the contacts
        /// URL.
        /// </summary>
        public long id { get; set; }
        public string campaign_UID { get; set; }
        public string campaign_name { get; set; }
        public string account_name { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Nullable, unlike created_at and updated_at, so a missing launch date stays null instead
        /// of becoming DateTime.MinValue.
        /// </summary>
        public DateTime? launch_date { get; set; }
        public string created_by { get; set; }
        public string updated_by { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public long campaigner_target { get; set; }
        public long researcher_target { get; set; }
        public long weekly_target { get; set; }
        public long number_of_contacts { get; set; }
        public long current_contact_created { get; set; }
        public long weekly_contact_created { get; set; }
        /// <summary>
        /// lead, hot, cold, negative, bounced and not_contacted are separate counts; nothing in
        /// these classes ties their sum to number_of_contacts.
        /// </summary>
        public long lead { get; set; }
        public long hot { get; set; }
        public long cold { get; set; }
        public long negative { get; set; }
        public long bounced { get; set; }
        public long not_contacted { get; set; }
        /// <summary>
        /// Starts as an empty list, as do campaign_contacts and lqps, so a reply that omits them
        /// still enumerates safely; an explicit JSON null would replace the list with null.
        /// </summary>
        public List<contact> contacts { get; set; } = new List<contact>();
        public List<campaign_contact> campaign_contacts { get; set; } = new List<campaign_contact>();
        public List<lqp> lqps { get; set; } = new List<lqp>();
        /// <summary>
        /// Unlike the three lists above, dncs has no initializer and stays null until set, so
        /// readers must check it before enumerating. Its items are JsonDnc, not the dnc class
        /// below.
        /// </summary>
        public List<JsonDnc> dncs { get; set; }
    }

    /// <summary>
    /// One lead qualification profile of a campaign.
    /// </summary>
    public class lqp
    {
        public long id { get; set; }
        public long campaign_id { get; set; }
        public string solution_market { get; set; }
        public string region { get; set; }
        public string target_industries { get; set; }
        public string decision_makers { get; set; }
        public string target_list { get; set; }
        /// <summary>
        /// revenue_min and revenue_max are doubles while contact.revenue is a string, so a
        /// contact's revenue must be parsed before it can be compared with this range.
        /// </summary>
        public double revenue_min { get; set; }
        public double revenue_max { get; set; }
        public string pseudo_name { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
    }

    /// <summary>
    /// A contact. contact_UID is null until the service has accepted the contact; local_UID names
    /// the row in this database only.
    /// </summary>
    public class contact
    {
        public long id { get; set; }
        /// <summary>
        /// The 27 fields first_name through country match Utility.GetDBColumnNames one for one and
        /// in the same order, which is also the sheet column order A to AA.
        /// </summary>
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string alternate_email { get; set; }
        public string title { get; set; }
        public string department { get; set; }
        public string contact_number { get; set; }
        public string fax_number { get; set; }
        public string website { get; set; }
        public string company_name { get; set; }
        /// <summary>
        /// revenue, team_size, bed_count, aum and founded_year are strings, so whatever text the
        /// sheet cell held is kept without parsing.
        /// </summary>
        public string revenue { get; set; }
        public string team_size { get; set; }
        public string bed_count { get; set; }
        public string aum { get; set; }
        public string type { get; set; }
        public string specialties { get; set; }
        public string vertical { get; set; }
        public string domain1 { get; set; }
        public string domain2 { get; set; }
        public string founded_year { get; set; }
        public string company_source { get; set; }
        public string contact_source { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string country { get; set; }
        public string contact_UID { get; set; }
        public string local_UID { get; set; }
        public string campaign_UID { get; set; }
        /// <summary>
        /// Defaults to 1, so a contact built in code or read from JSON without is_valid counts as
        /// valid; soft_delete defaults to 0.
        /// </summary>
        public long is_valid { get; set; } = 1;
        public long soft_delete { get; set; }
        public string color_code { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
    }

    /// <summary>
    /// The employee's tracking of one contact: lead status code, follow-up dates and replies.
    /// contact_UID names the contact on the wire, contact_id in the local database.
    /// </summary>
    public class campaign_contact
    {
        public long id { get; set; }
        public long contact_id { get; set; }
        public string contact_UID { get; set; }
        public string lead_status { get; set; }
        /// <summary>
        /// The initial contact, the eleven follow-ups, bounce and the two responses are all
        /// strings, so any dates they hold keep the text form they arrive in.
        /// </summary>
        public string inital_contact { get; set; }
        public string first_followup { get; set; }
        public string second_followup { get; set; }
        public string third_followup { get; set; }
        public string fourth_followup { get; set; }
        public string fifth_followup { get; set; }
        public string sixth_followup { get; set; }
        public string seventh_followup { get; set; }
        public string eighth_followup { get; set; }
        public string ninth_followup { get; set; }
        public string tenth_followup { get; set; }
        public string eleventh_followup { get; set; }
        public string bounce { get; set; }
        public string first_reponse { get; set; }
        public string second_reponse { get; set; }
        public string draft_UID { get; set; }
    }

    /// <summary>
    /// One do-not-contact entry of the campaign.
    /// </summary>
    public class dnc
    {
        /// <summary>
        /// Holds the same five fields as JsonDnc plus id and campaign_UID, which tie a stored entry
        /// to its campaign; campaign.dncs uses the JsonDnc form instead.
        /// </summary>
        public long id { get; set; }
        public string campaign_UID { get; set; }
        public string contact_name { get; set; }
        public string company_name { get; set; }
        public string email { get; set; }
        public string website { get; set; }
        public string website_domain { get; set; }
    }
}
