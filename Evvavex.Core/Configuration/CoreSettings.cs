using System;
using System.Configuration;
using System.IO;

namespace Evvavex.Core.Configuration
{
    /// <summary>
    /// The app settings the core reads, from the host's configuration file.
    /// </summary>
    public static class CoreSettings
    {
        /// <summary>
        /// Base address of the plugin web service, without a trailing slash.
        /// </summary>
        public static string PluginServiceUrl
        {
            get { return (ConfigurationManager.AppSettings["PluginServiceUrl"] ?? "").TrimEnd('/'); }
        }

        /// <summary>
        /// Folder of the local databases; a relative path is taken from the application's base
        /// folder, and a missing setting means the user's local application data.
        /// </summary>
        public static string LocalDbFolder
        {
            get { return FullPath(ConfigurationManager.AppSettings["LocalDbFolder"], "Evvavex"); }
        }

        public static string LogFile
        {
            get { return FullPath(ConfigurationManager.AppSettings["LogFile"], Path.Combine("Evvavex", "evvavex.log")); }
        }

        public static string BugsnagApiKey
        {
            get { return ConfigurationManager.AppSettings["BugsnagApiKey"]; }
        }

        public static string BugsnagNotifyUrl
        {
            get { return ConfigurationManager.AppSettings["BugsnagNotifyUrl"]; }
        }

        private static string FullPath(string setting, string fallback)
        {
            if (String.IsNullOrEmpty(setting))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fallback);
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting);
        }
    }
}
