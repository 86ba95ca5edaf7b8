/*
 * Drives the shell for one view context: whether the login control or the tab panel is visible,
 * and whether a busy indicator with a message is shown. After ViewContext is assigned, it listens
 * for LoginMessage, LogoutMessage and ActivityMessage, using the context object as the token. A
 * login message swaps the login control for the tab panel, and a logout swaps them back. Each
 * activity message copies its IsActive and Message into the bound properties.
 */
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Domain;

using System.Web;

using Evvavex.Core.DAL.Util;
using GalaSoft.MvvmLight;
using Evvavex.Core.Model;
using Evvavex.Core.Services;
using Evvavex.Core.Services.Interfaces;
using LorleRix.ViewModel.TabsViewModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using LorleRix.UIMessages;

namespace LorleRix.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        #region Variables
        private bool _mainLoginControlVisiblity;
        private bool _tabPanelVisiblity;
        private bool _isActive;
        /// <summary>
        /// Shown until the first ActivityMessage replaces it, even when that message carries a null
        /// text.
        /// </summary>
        private string _activityMessage="Loading";

        private Model.ViewContext _viewContext;
        #endregion
        #region Properties
        public bool MainLoginControlVisiblity
        {
            get
            {
                return _mainLoginControlVisiblity;
            }
            set
            {
                _mainLoginControlVisiblity = value;
                this.RaisePropertyChanged(() => MainLoginControlVisiblity);
            }
        }
        public bool TabPanelVisiblity
        {
            get
            {
                return _tabPanelVisiblity;
            }
            set
            {
                _tabPanelVisiblity = value;
                this.RaisePropertyChanged(() => TabPanelVisiblity);
            }
        }
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                this.RaisePropertyChanged(() => IsActive);
            }
        }
        public string ActivityMessage
        {
            get
            {
                return _activityMessage;
            }
            set
            {
                _activityMessage = value;
                this.RaisePropertyChanged(() => ActivityMessage);
            }
        }
        /// <summary>
        /// Assigning the context registers all three handlers. Messages sent for the context before
        /// this are not received.
        /// </summary>
        public Model.ViewContext ViewContext
        {
            get
            {
                return _viewContext;
            }
            set
            {
                _viewContext = value;
                RegisterMessageHandlers();
            }
        }

        #endregion




        #region Methods
        private void RegisterMessageHandlers()
        {
            Messenger.Default.Register<LogoutMessage>(this,ViewContext, OnLogoutMessageReceived);
            Messenger.Default.Register<LoginMessage>(this, ViewContext, OnLoginMessageReceived);
            Messenger.Default.Register<ActivityMessage>(this, ViewContext, OnActivityMessageReceived);
        }

        #region CTOR
        public MainViewModel()
        {
            // Starts with the login control showing and the tab panel hidden.
            this.MainLoginControlVisiblity = true;
            this.TabPanelVisiblity = false;
        }
        #endregion
        #endregion


        #region Event Handlers
        /// <summary>
        /// A null message is ignored. Otherwise both values are taken as sent, so IsActive false
        /// with an empty message hides the indicator and blanks the text.
        /// </summary>
        private void OnActivityMessageReceived(ActivityMessage obj)
        {
            if (obj != null)
            {
                IsActive = obj.IsActive;
                ActivityMessage = obj.Message;
            }
        }
        /// <summary>
        /// Only the presence of the message matters, since none of its contents are read.
        /// </summary>
        private void OnLoginMessageReceived(LoginMessage obj)
        {
            if (obj != null)
            {
                this.MainLoginControlVisiblity = false;
                this.TabPanelVisiblity = true;
            }
        }
        private void OnLogoutMessageReceived(LogoutMessage obj)
        {
            if (obj != null)
            {
                this.MainLoginControlVisiblity = true;
                this.TabPanelVisiblity = false;
            }
        }
        #endregion
    }
}
