/*
 * Checks a campaign access code for the user who has just logged in, within one view context.
 * Setting ViewContext subscribes OnUserReceived to User messages tagged "CampaignAccessViewModel_"
 * plus that context. Those messages supply CurrentUser and the campaign id, and nothing arrives
 * before that assignment. Typing a code re-evaluates ProceedCommand. Running the command shows a
 * busy message, checks connectivity and then validates the code on a pool thread through
 * ExecuteProceed. A valid code is reported to the context's PluginManager through NotifyLogin, and
 * an invalid one shows the server's own message.
 */
using GalaSoft.MvvmLight;
using LorleRix.UIMessages;
using LorleRix.Helpers;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.Model;
using Evvavex.Core.Services;
using Evvavex.Core.Services.Interfaces;
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;


namespace LorleRix.ViewModel
{
    public class CampaignAccessViewModel : ViewModelBase
    {
        #region Variable Declaration
        /// <summary>
        /// Injected by the container and used in ExecuteProceed for both the access-code check and
        /// the employee-type check.
        /// </summary>
        private IUserService _userService;
        private User _currentUser;
        private string _accessCode;
        private string _compaignId;
        private Model.ViewContext _viewContext;
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion


        #region Properties
        public User CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                _currentUser = value;
                this.RaisePropertyChanged(() => CurrentUser);
            }
        }    

        public string AccessCode
        {
            get
            {
                return _accessCode;
            }
            set
            {
                _accessCode = value;
                this.RaisePropertyChanged(() => AccessCode);
                // Re-queries CanExecuteProceedCommand, so the bound button enables as soon as a
                // code is typed and disables again when it is cleared.
                this.ProceedCommand.RaiseCanExecuteChanged();
            }
        }
        public string CompaignId
        {
            get
            {
                return _compaignId;
            }
            set
            {
                _compaignId = value;
                this.RaisePropertyChanged(() => CompaignId);
            }
        }
        /// <summary>
        /// Assigning the context is what subscribes this instance to its messages. Each assignment
        /// calls Register again with the token built from the new value.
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
            // The token uses the string form of ViewContext and has to match the token
            // MainLoginViewModel.OnLoginSucceed sends with.
            Messenger.Default.Register<User>(this, "CampaignAccessViewModel_"+ViewContext, OnUserReceived);
        }

        #endregion

        
        #region Constructor
        public CampaignAccessViewModel(IUserService userService)
        {
            try
            {
                _userService = userService;
                // Starts with an empty User, so CurrentUser.EmployeeId can be read before any
                // login message arrives.
                CurrentUser = new User();
                CompaignId = "";
                // ProceedCommand is created last. Setting AccessCode before this point would call
                // RaiseCanExecuteChanged on a null command.
                ProceedCommand = new RelayCommand(ExecuteProceedCommand, CanExecuteProceedCommand);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in CampaignAccessViewModel Calss CampaignAccessViewModel method : " + "\r\n" + ex);

            }
        }
        #endregion


        #region Command to Proceed
        public RelayCommand ProceedCommand { get; private set; }
        /// <summary>
        /// True for any non-empty code, including whitespace: "" gives false, while " " and "A1"
        /// both give true.
        /// </summary>
        public bool CanExecuteProceedCommand()
        {
            try
            {
                if (!string.IsNullOrEmpty(AccessCode))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in CampaignAccessViewModel Calss CanExecuteProceedCommand method : " + "\r\n" + ex);
                return false;
            }
        }
        /// <summary>
        /// An async void command handler: the awaited pool task keeps the UI thread free, and
        /// exceptions that surface at the await land in the catch below.
        /// </summary>
        public async void ExecuteProceedCommand()
        {
            try
            {
                // The token is the ViewContext object itself, which is what MainViewModel
                // registers its ActivityMessage handler with.
                Messenger.Default.Send(new ActivityMessage() { IsActive = true, Message = "Validating Access Code" }, ViewContext);
                if (Utilities.CheckForInternetConnection())
                {
                    bool isValid = false;
                    // Moves the network validation off the UI thread. isValid is only set and read
                    // inside the lambda.
                    await Task.Run(() =>
                    {
                        isValid = ExecuteProceed();
                        // Only a failed check clears the busy indicator here. On success it stays
                        // as it was set above.
                        if (!isValid)
                        {
                            Messenger.Default.Send(new ActivityMessage() { IsActive = false, Message = "" }, ViewContext);
                        }
                    });


                }
                else
                {
                    // The indicator is cleared before the modal box, so it does not stay visible
                    // behind the error.
                    Messenger.Default.Send(new ActivityMessage() { IsActive = false, Message = "" }, ViewContext);
                    System.Windows.MessageBox.Show("There is a netwrok issue ", "Network Issue", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }


            }
            catch (Exception ex)
            {
                logger.Info("Exception in CampaignAccessViewModel Calss ExecuteProceedCommand method : " + "\r\n" + ex);

            }
        }
        /// <summary>
        /// Returns true only when the service answers and is_valid parses to true. A null answer
        /// returns false with no message. Any exception, including a parse failure, is logged and
        /// returns false.
        /// </summary>
        private bool ExecuteProceed()
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager(ViewContext);
                // The token comes from pluginManager.UserInfo, which LoginViewModel.LogIn stores
                // before sending the user message that leads here.
                dynamic dynamic_obj = _userService.IsValidAccessCode(pluginManager.CampUID, AccessCode, CurrentUser.EmployeeId, pluginManager.UserInfo.Token);
                if (dynamic_obj != null)
                {
                    // is_valid is read as a string. "true" or "True" gives true, "false" gives
                    // false, a null string gives false, and any other text throws into the catch.
                    bool isValid = Convert.ToBoolean((string)dynamic_obj.is_valid);
                    if (isValid)
                    {
                        // NotifyLogin receives the result of the employee-type check, which
                        // compares the plugin manager's EmployeeID with the received user's
                        // EmployeeId.
                        pluginManager.NotifyLogin(_userService.IsValidEmployeeType(pluginManager.EmployeeID, CurrentUser.EmployeeId));
                       
                        return true;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show((string)dynamic_obj.message, "Access Code Mismatch", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    return false;
                }



            }
            catch (Exception ex)
            {
                logger.Info("Exception in CampaignAccessViewModel Calss ExecuteProceed method : " + "\r\n" + ex);
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Handles the forwarded User message. The campaign id is taken from the view context, not
        /// from the user.
        /// </summary>
        public void OnUserReceived(User usr)
        {
            try
            {
                CurrentUser = usr;
                CompaignId = ViewContext.CampUID;
            }
            catch (Exception ex)
            {

                logger.Info("Exception in CampaignAccessViewModel Calss OnUserReceived method : " + "\r\n" + ex);
            }
        }
    }
}
