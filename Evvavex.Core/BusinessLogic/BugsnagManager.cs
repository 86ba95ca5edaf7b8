using System;
using Evvavex.Core.Configuration;

namespace Evvavex.Core.BusinessLogic
{
    /// <summary>
    /// Hands exceptions to Bugsnag, with the API key and notify address from the app settings
    /// BugsnagApiKey and BugsnagNotifyUrl. Without a key nothing is sent.
    /// </summary>
    public class BugsnagManager
    {
        private static readonly Lazy<BugsnagManager> _instance = new Lazy<BugsnagManager>(() => new BugsnagManager());

        private readonly Bugsnag.Client _client;

        private BugsnagManager()
        {
            if (!string.IsNullOrEmpty(CoreSettings.BugsnagApiKey))
            {
                var configuration = new Bugsnag.Configuration(CoreSettings.BugsnagApiKey)
                {
                    AutoNotify = false,
                    AutoCaptureSessions = false
                };
                if (!string.IsNullOrEmpty(CoreSettings.BugsnagNotifyUrl))
                {
                    configuration.Endpoint = new Uri(CoreSettings.BugsnagNotifyUrl);
                }
                _client = new Bugsnag.Client(configuration);
            }
        }

        public static BugsnagManager Instance
        {
            get { return _instance.Value; }
        }

        public void Notify(Exception ex)
        {
            if (_client != null)
            {
                _client.Notify(ex);
            }
        }
    }
}
