/*
 * Collects an email and password and, on command, signs the user in on a dedicated thread. The
 * result is published to other view models of the same view context. Email changes and
 * PasswordChangedCommand both re-evaluate LoginCommand, which is enabled only when the password is
 * non-empty and the email is well formed. A successful login stores the token and user on the
 * context's PluginManager, then sends the User under the "MainViewModel_" token, where
 * MainLoginViewModel picks it up. Busy state is reported through ActivityMessage sends tagged with
 * ViewContext.
 */
using GalaSoft.MvvmLight;
using LorleRix.UIMessages;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Domain;
using Evvavex.Core.Helpers;
using Evvavex.Core.Model;
using Evvavex.Core.Services;
using Evvavex.Core.Services.Interfaces;
using LorleRix.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;

using System.Threading;
using System.Text;

namespace LorleRix.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        #region Properties
        private string _email;
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// A plain property with no change notification. It is filled only by
        /// ExecutePasswordChange, because PasswordBox.Password cannot be data-bound in WPF.
        /// </summary>
        public string Password { get; set; }


        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                this.RaisePropertyChanged(() => Email);
                this.LoginCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        public LoginViewModel(IUserService userService)
        {
            try
            {
                _userService = userService;

                // The Email setter calls LoginCommand, so the command has to exist before Email is
                // first assigned.
                this.LoginCommand = new RelayCommand(ExecuteLogin, CanExecuteLogin);
                this.PasswordChangedCommand = new RelayCommand<object>(ExecutePasswordChange);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in LoginViewModel Calss LoginViewModel method : " + "\r\n" + ex);

            }
        }

        #region Password Changed
        public RelayCommand<object> PasswordChangedCommand { get; private set; }
        /// <summary>
        /// Expects the PasswordBox itself as the command parameter. Any other object is ignored,
        /// and Password keeps its previous value.
        /// </summary>
        public void ExecutePasswordChange(object obj)
        {
            try
            {
                var passwordBox = obj as PasswordBox;
                if (passwordBox != null)
                {
                    Password = passwordBox.Password;
                    this.LoginCommand.RaiseCanExecuteChanged();
                }

            }
            catch (Exception ex)
            {
                logger.Info("Exception in LoginViewModel Calss ExecutePasswordChange method : " + "\r\n" + ex);

            }
        }
        #endregion

        #region Login
        private IUserService _userService;
        public RelayCommand LoginCommand { get; private set; }
        /// <summary>
        /// Used here only as a message token, since this class registers no handlers. Listeners
        /// keyed on the context receive these messages only if it is set before ExecuteLogin runs.
        /// </summary>
        public Model.ViewContext ViewContext { get; internal set; }
        /// <summary>
        /// Empty fields short-circuit to false without calling IsValidEmail. Otherwise the result
        /// is whatever Utility.IsValidEmail returns for the address.
        /// </summary>
        public bool CanExecuteLogin()
        {
            try
            {
                if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password))
                {
                    return Utility.IsValidEmail(Email);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in LoginViewModel Calss CanExecuteLogin method : " + "\r\n" + ex);
                return false;
            }


        }


        public void ExecuteLogin()
        {
            try
            {
                Messenger.Default.Send(new ActivityMessage() { IsActive = true, Message = "Logging In" }, ViewContext);
                // Each click starts its own thread, so the UI stays responsive during the
                // connection check and login. The busy indicator is cleared at the end whichever
                // branch ran, because LogIn catches its own exceptions.
                Thread myThread = new Thread(
                                        () =>

                                        {
                                            if (Utilities.CheckForInternetConnection())
                                            {
                                                LogIn();

                                            }
                                            else
                                            {
                                                System.Windows.MessageBox.Show("There is an netwrok issue or server is down ", "Network Issue", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                            }
                                            // Message is left null, so MainViewModel's
                                            // ActivityMessage becomes null until the next busy
                                            // message.
                                            Messenger.Default.Send(new ActivityMessage() { IsActive = false }, ViewContext);
                                        }
                                    );
                myThread.Start();
            }
            catch (Exception ex)
            {
                logger.Info("Exception in LoginViewModel Calss ExecuteLogin method : " + "\r\n" + ex);

            }
        }


        private void LogIn()
        {
            try
            {
                // A null user means the credentials were rejected. A thrown exception is reported
                // below as a network or server problem instead.
                var user = _userService.Login(Email, Password, 0, null);
                if (user != null)
                {
                    PluginManager pluginManager = Utilities.GetPluginManager(ViewContext);
                    string token = user.Token;
                    // Token and UserInfo are stored before the message is sent, because the
                    // access-code check later reads pluginManager.UserInfo.Token.
                    pluginManager.UpdateUserToken(token);
                    pluginManager.UserInfo = user;
                    Messenger.Default.Send(user, "MainViewModel_" + ViewContext);
                }
                else
                {
                    System.Windows.MessageBox.Show("Email/Password Wrong", "Invalid Login", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in LoginViewModel Calss LogIn method : " + "\r\n" + ex);
                System.Windows.MessageBox.Show("There is an netwrok issue or server is down ", "Network Issue", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

            }
        }
        #endregion
    }
}
