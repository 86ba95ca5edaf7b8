/*
 * Tracks whether one view context is logged in or logged out, and passes the logged-in user
 * onward. Once ViewContext is set, it listens for the User that LoginViewModel sends and for
 * LogoutMessage. A login flips the two flags and forwards the same user to CampaignAccessViewModel
 * for that context. A logout flips the flags back.
 */
using GalaSoft.MvvmLight;
using Evvavex.Core.Model;
using LorleRix.Model;
using LorleRix.UIMessages;
using GalaSoft.MvvmLight.Messaging;

namespace LorleRix.ViewModel
{
    public class MainLoginViewModel : ViewModelBase
    {
        #region Variable Decleration
        private bool _isLogIn;
        private bool _isLogOut;
        private Model.ViewContext _viewContext;
        #endregion


        #region Properties
        /// <summary>
        /// Every place in this class sets IsLogIn and IsLogOut together as opposites, starting
        /// logged out.
        /// </summary>
        public bool IsLogIn
        {
            get
            {
                return _isLogIn;
            }
            set
            {
                _isLogIn = value;
                this.RaisePropertyChanged(() => IsLogIn);
            }
        }
        public bool IsLogOut
        {
            get
            {
                return _isLogOut;
            }
            set
            {
                _isLogOut = value;
                this.RaisePropertyChanged(() => IsLogOut);
            }
        }
        /// <summary>
        /// Handlers are registered only on assignment, so login and logout messages sent before the
        /// context is set are not received.
        /// </summary>
        public Model.ViewContext ViewContext
        {
            get
            {
                return _viewContext;
            }
            set
            {
                 _viewContext= value;
                RegisterMessageHandlers();
            }
        }
        #endregion


        #region Methods
        private void RegisterMessageHandlers()
        {
            Messenger.Default.Register<User>(this,"MainViewModel_"+ViewContext, OnLoginSucceed);
            // Logout uses the context object itself as the token, unlike the string token used for
            // the User message.
            Messenger.Default.Register<LogoutMessage>(this, ViewContext, OnLogoutMessageReceived);
        }
        #endregion


        #region Constructor
        public MainLoginViewModel()
        {
            this.IsLogIn = false;
            this.IsLogOut = true;
        }
        #endregion



        private void OnLogoutMessageReceived(LogoutMessage obj)
        {
            if (obj != null)
            {
                IsLogIn = false;
                IsLogOut = true;
            }
        }
        public void OnLoginSucceed(User usr)
        {
            this.IsLogIn = true;
            this.IsLogOut = false;
            // Passes the user on unchanged, under the token CampaignAccessViewModel registers with
            // for the same context.
            Messenger.Default.Send<User>(usr, "CampaignAccessViewModel_" + ViewContext);
        }
    }
}
