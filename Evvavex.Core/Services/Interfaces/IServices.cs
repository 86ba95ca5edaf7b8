/*
 * Contracts for the sign-in checks and campaign fetches that UserService and CampaignService
 * implement against the plugin web service.
 */
using System;
using System.Collections.Generic;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.Domain;
using Evvavex.Core.Model;

namespace Evvavex.Core.Services.Interfaces
{
    public interface IUserService
    {
        User Login(string email, string password, int employeeId, string deviceId);
        object IsValidAccessCode(string campUID, string accessCode, int employeeId, string token);
        bool IsValidEmployeeType(int employeeId, int userEmployeeId);
    }

    public interface ICampaignService
    {
        List<campaign> FetchCampains(PluginManager pluginManager);
        /// <summary>
        /// employeeId is a double here, but CampaignService casts it to int when building the path,
        /// so any fraction is dropped.
        /// </summary>
        List<contact> FetchCampainContacts(string campUID, double employeeId, DateTime lastSync, bool isLogin, string token);
    }
}
