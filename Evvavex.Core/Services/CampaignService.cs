using System;
using System.Collections.Generic;
using System.Globalization;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.Domain;
using Evvavex.Core.Services.Interfaces;

namespace Evvavex.Core.Services
{
    /// <summary>
    /// Campaigns and contacts from the plugin web service.
    /// </summary>
    public class CampaignService : ICampaignService
    {
        public List<campaign> FetchCampains(PluginManager pluginManager)
        {
            return PluginServiceClient.Get<List<campaign>>("/api/campaigns?employee_id=" + pluginManager.EmployeeID, pluginManager.Token);
        }

        /// <summary>
        /// Contacts changed on the service since lastSync. With isLogin false the caller's own
        /// changes are left out, so only other users' edits come back.
        /// </summary>
        public List<contact> FetchCampainContacts(string campUID, double employeeId, DateTime lastSync, bool isLogin, string token)
        {
            string since = DateTime.SpecifyKind(lastSync, DateTimeKind.Utc).ToString("o", CultureInfo.InvariantCulture);
            return PluginServiceClient.Get<List<contact>>(ContactsPath(campUID, (int)employeeId)
                + "&since=" + PluginServiceClient.Query(since) + "&login=" + (isLogin ? "true" : "false"), token);
        }

        /// <summary>
        /// The campaign's contacts as one employee sees them.
        /// </summary>
        internal static string ContactsPath(string campUID, int employeeId)
        {
            return "/api/campaigns/" + PluginServiceClient.Query(campUID) + "/contacts?employee_id=" + employeeId;
        }
    }
}
