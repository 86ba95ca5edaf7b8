using System.IO;
using Evvavex.Core.Configuration;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Evvavex.Core.Helpers
{
    /// <summary>
    /// Sends log4net output of the add-in and the core to one rolling file (setting LogFile).
    /// Calling it again replaces the earlier appender, so it is safe on every activation.
    /// </summary>
    public static class Logger
    {
        public static void Setup()
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository(typeof(Logger).Assembly);
            var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();
            Directory.CreateDirectory(Path.GetDirectoryName(CoreSettings.LogFile));
            var appender = new RollingFileAppender
            {
                File = CoreSettings.LogFile,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaximumFileSize = "5MB",
                MaxSizeRollBackups = 3,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            appender.ActivateOptions();
            hierarchy.Root.RemoveAllAppenders();
            hierarchy.Root.AddAppender(appender);
            hierarchy.Root.Level = log4net.Core.Level.Info;
            hierarchy.Configured = true;
        }
    }
}
