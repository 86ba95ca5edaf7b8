using System;
using Evvavex.Core.BusinessLogic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using LorleRix.Helpers;
using LorleRix.UIMessages;

namespace LorleRix.ViewModel.TabsViewModel
{
    /// <summary>
    /// View model of the logout tab. Logout ends the plugin session and sends LogoutMessage on
    /// the view context, which switches the view back to the login control.
    /// </summary>
    public class LogoutControlViewModel : ViewModelBase
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public LogoutControlViewModel()
        {
            LogoutCommand = new RelayCommand(ExecuteLogout);
        }

        public Model.ViewContext ViewContext { get; set; }

        public RelayCommand LogoutCommand { get; private set; }

        public void ExecuteLogout()
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager(ViewContext);
                if (pluginManager != null)
                {
                    pluginManager.IsLogOut = true;
                    pluginManager.UserInfo = null;
                }
                Messenger.Default.Send(new LogoutMessage(), ViewContext);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in LogoutControlViewModel Calss ExecuteLogout method : " + "\r\n" + ex);
            }
        }
    }
}
