using System.Net;
using Evvavex.Core.Model;
using Evvavex.Core.Services.Interfaces;

namespace Evvavex.Core.Services
{
    /// <summary>
    /// Sign-in checks against the plugin web service.
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// The signed-in user with its token, or null when the service rejects the credentials.
        /// </summary>
        public User Login(string email, string password, int employeeId, string deviceId)
        {
            try
            {
                return PluginServiceClient.Send<User>("POST", "/api/login", new { email, password, employee_id = employeeId, device = deviceId }, null);
            }
            catch (WebException ex) when (PluginServiceClient.IsUnauthorized(ex))
            {
                return null;
            }
        }

        /// <summary>
        /// An AccessCodeResult (is_valid "True" or "False" and a message), or null when the token
        /// is refused.
        /// </summary>
        public object IsValidAccessCode(string campUID, string accessCode, int employeeId, string token)
        {
            try
            {
                return PluginServiceClient.Send<AccessCodeResult>("POST", "/api/campaigns/" + PluginServiceClient.Query(campUID) + "/access-code",
                    new { access_code = accessCode, employee_id = employeeId }, token);
            }
            catch (WebException ex) when (PluginServiceClient.IsUnauthorized(ex))
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the sheet's employee has the signed-in user's employee type.
        /// </summary>
        public bool IsValidEmployeeType(int employeeId, int userEmployeeId)
        {
            var reply = PluginServiceClient.Get<TypeCheck>("/api/employee-type?employee_id=" + employeeId + "&user_id=" + userEmployeeId, null);
            return reply != null && reply.is_valid;
        }

        private class TypeCheck
        {
            public bool is_valid { get; set; }
        }
    }
}
