/*
 * Binds one Excel worksheet to an employee and campaign and drives its sync work. When built from
 * a PluginManager with a sheet, it listens for the manager's login and manual-sync events. Both
 * handlers look up the registered manager through Utilities.GetPluginManager, check connectivity,
 * run database sync through UpdateAndSyncManager on thread-pool tasks and record a sync status
 * row. The login path also unprotects the sheet, refreshes or rebuilds its contents, protects it
 * again and starts a repeating timer that keeps syncing in the background. Progress reaches the
 * task pane as MvvmLight messages addressed by a ViewContext token of employee ID and campaign
 * UID.
 */
using System;
using System.Windows;
using Excel = Microsoft.Office.Interop.Excel;
using Evvavex.Core.Domain;
using Evvavex.Core.Configuration;
using log4net;
using LorleRix.Helpers;
using GalaSoft.MvvmLight.Messaging;
using LorleRix.UIMessages;
using System.Configuration;

using System.Threading.Tasks;
using System.Net.Mail;
using System.Windows.Interop;
using Evvavex.Core.BusinessLogic;
using LorleRix.BusinessLogic;
using LorleRix.Model;
using System.Timers;
using Evvavex.Core.Events;
using Microsoft.Office.Interop.Excel;

namespace LorleRix.Helpers
{
  public  class ActiveSheetWrapper
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The sheet every Excel operation here acts on. When it is null, the second constructor
        /// subscribes to nothing and UnprotectExcel does nothing.
        /// </summary>
        private Excel.Worksheet _workSheet;

        /// <summary>
        /// Repeating background-sync timer. InitiateTimer replaces it and StopTimer clears it, and
        /// the previous timer is disabled before a new one is created.
        /// </summary>
        private System.Timers.Timer aTimer;
        private bool _isValidSheet;
        /// <summary>
        /// Employee and campaign key. Every method uses it to fetch the registered PluginManager
        /// again instead of keeping a reference to one.
        /// </summary>
        private readonly string _campId;
        private readonly int _empId;

        /// <summary>
        /// Background sync period in minutes, read once per instance. A missing setting converts to
        /// 0, which leaves the timer disabled.
        /// </summary>
        public double ServerSyncTime = Convert.ToDouble(ConfigurationManager.AppSettings["ServerSyncTime"]);
        /// <summary>
        /// Separator written to the log around each sync run.
        /// </summary>
        public string line = "------------------------------------------------------------------------------------------------------------------------";

        /// <summary>
        /// Stores the key only. Unlike the other constructor it subscribes to no manager events, so
        /// such a wrapper syncs only when its public methods are called.
        /// </summary>
        public ActiveSheetWrapper(Excel.Worksheet sheet, int employeeID, string campUID)
        {
            try
            {
                _workSheet = sheet;
                _empId = employeeID;
                _campId = campUID;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss ActiveSheetWrapper method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Copies the key from the manager and subscribes to its login and manual-sync events only
        /// when a sheet is given. A null manager throws inside the try, which is logged and leaves
        /// the wrapper unsubscribed.
        /// </summary>
        public ActiveSheetWrapper(PluginManager pluginManager, Excel.Worksheet sheet)
        {
            try
            {
                _workSheet = sheet;
                _empId = pluginManager.EmployeeID;
               
                _campId = pluginManager.CampUID;
               
                if (_workSheet != null)
                {
                    // Removing each handler before adding it keeps this instance from being
                    // subscribed twice to the same event.
                    pluginManager.OnLogin -= Instance_OnLoginMessage;
                    pluginManager.OnLogin += Instance_OnLoginMessage;
                    pluginManager.OnSyncManual -= Instance_OnSyncManual;
                    pluginManager.OnSyncManual += Instance_OnSyncManual;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss ActiveSheetWrapper method : \r\n" + ex);
            }
        }


        /// <summary>
        /// Manual sync: updates DNCs, runs the full update-and-sync on a thread-pool task, then
        /// marks the run good or bad from SyncedProperly and records a 'Manual Sync' status row.
        /// Being async void, an escaping exception would not reach the event raiser, so the outer
        /// catch reports it.
        /// </summary>
        private async void Instance_OnSyncManual(object sender, EventArgs e)
        {
            try
            {
                UpdateActivityText("Sync Started");
                logger.Info("\r\n");
                logger.Info(line);
                logger.Info("Manual Sync Started at : " + DateTime.UtcNow);
                // Captured before any work so the status row covers the whole run, including the
                // connectivity check.
                DateTime SyncStartTime = DateTime.UtcNow;
                PluginManager pluginManager;
                // The registered manager for this key, so flags set by other code on the same
                // manager are visible here.
                pluginManager = Utilities.GetPluginManager(_empId, _campId);
                int currentEmployeeID = pluginManager.EmployeeID;
                var currentCampaignUID = pluginManager.CampUID;
                logger.Info("BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB   CAMPUID  BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB");
                logger.Info("Current campaign UID : "+ currentCampaignUID);
                logger.Info("BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB   CAMPUID  BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB");

                // Offline case: nothing is synced and no status row is written. The busy indicator
                // is cleared and the user is told.
                if (Utilities.CheckForInternetConnection())
                {
                    try
                    {

                        // Set before the sync, so only code that clears the flag during this run
                        // can mark it as failed.
                        pluginManager.SyncedProperly = true;
                        UpdateAndSyncManager updateAndSyncManager = new UpdateAndSyncManager();
                        updateAndSyncManager.UpdateDNCs(currentEmployeeID, currentCampaignUID);
                        UpdateActivityText("Syncing");
                            // UpdateAndSync catches its own exceptions. A failure inside it is
                            // logged there, and this method still goes on to 'Sync Completed' and
                            // the flag check.
                            await   UpdateAndSync(currentEmployeeID, currentCampaignUID);
                        UpdateActivityText("Sync Completed");
                        var viewContex = new ViewContext
                        {
                            CampUID = pluginManager.CampUID,
                            EmployeeID = pluginManager.EmployeeID
                        };
                        // Clears the busy state of the task pane that matches this employee and
                        // campaign.
                        Messenger.Default.Send(new ActivityMessage { IsActive = false }, viewContex);

                        // LastSyncDateTime is set even when the flag later shows a failed run.
                        // Only the stored time written by UpdateLastSyncTime depends on the flag.
                        pluginManager.LastSyncDateTime = DateTime.UtcNow;
                        logger.Info(String.Format("Last Sync DateTime: {0}", DateTime.UtcNow));
                        DateTime utcTime = DateTime.UtcNow;
                        // Second precision here, while the login path stores minutes only:
                        // 14:05:37 here versus 14:05 there.
                        string strUtcTime = utcTime.ToString("yyyy-MM-dd HH:mm:ss");
                        logger.Info("vvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvv       pluginManager.SyncedProperly : " + pluginManager.SyncedProperly.ToString());
                        int sync_status = 0;
                        if (pluginManager.SyncedProperly)
                        {
                            pluginManager.UpdateLastSyncTime(strUtcTime);
                            logger.Info(line);
                            sync_status = 1;
                        }
                        else
                        {
                            sync_status = 0;
                            MessageBox.Show("Data has not synced properly could you please re sync again or contact support team", "Sync Issue", MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                        logger.Info("Manual Sync End at : " + DateTime.UtcNow);
                        DateTime SyncEndTime = DateTime.UtcNow;
                        // Written in both cases, with status 1 for a good run and 0 otherwise.
                        pluginManager.SyncStatusInsert("Manual Sync", SyncStartTime, SyncEndTime, sync_status);
                    }
                    catch (Exception ex)
                    {
                        UpdateActivityText("Exception Occured Please sync again");
                        Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                        logger.Info("Exception in ActiveSheetWrapper Calss Instance_OnSyncManual method : \r\n" + ex);
                        UpdateActivityText("");
                    }
                }
                else
                {
                    var viewContex = new ViewContext
                    {
                        CampUID = pluginManager.CampUID,
                        EmployeeID = pluginManager.EmployeeID
                    };
                    Messenger.Default.Send(new ActivityMessage { IsActive = false }, viewContex);
                    MessageBox.Show("There is an netwrok issue or server is down ", "Network Issue", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
            catch(Exception ex)
            {
                UpdateActivityText("Exception Occured Please sync again");
                Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                logger.Info("Exception in ActiveSheetWrapper Calss Instance_OnSyncManual method : \r\n" + ex);
                UpdateActivityText("");
            }
        }
        /// <summary>
        /// Login flow: decide whether this is a first login, update DNCs, prepare and fill the
        /// sheet, then record the sync. It works on the registered manager that Utilities returns,
        /// so a failed sync's SyncedProperly = false is seen here.
        /// </summary>
        private async void Instance_OnLoginMessage(object sender, FirstLoginEvent e)
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager(_empId, _campId);
                 
                // A value of "0" is treated as no stored sync for this employee and campaign. It
                // selects first-login handling and the 'First Time Login' status type.
                string   lastSyncTime = pluginManager.GetLastSyncTimeFromDB();
                logger.Info("Last sync time value on login : " + lastSyncTime);
                 DateTime SyncStartTime = DateTime.UtcNow; 
                int currentEmployeeID = pluginManager.EmployeeID;
                var currentCampaignUID = pluginManager.CampUID;
                string sync_Type = string.Empty;
                if (lastSyncTime == "0")
                {
                    pluginManager.SaveLastSync(null);
                    e.IsFirstLogin = true;
                    sync_Type = "First Time Login";
                 
                }
                else
                {
                    pluginManager.SaveLastSync(lastSyncTime);
                    e.IsFirstLogin = false;
                    sync_Type = "Login Sync";
                }
                logger.Info("First Time Login : "+e.IsFirstLogin.ToString());
                UpdateAndSyncManager updateAndSyncManager = new  UpdateAndSyncManager();
                // A first login is downgraded when checkContactsCount returns true. For example,
                // the stored time is "0" but the check passes: IsFirstLogin ends false, DNCs are
                // updated and UnprotectExcel takes the sort branch instead of the rebuild branch,
                // while sync_Type stays 'First Time Login'.
                if(e.IsFirstLogin)
                {
                   if( updateAndSyncManager.checkContactsCount(currentEmployeeID, currentCampaignUID))
                    {
                        // These writes to e happen before the handler's first await, so the code
                        // raising OnLogin can read the final IsFirstLogin once the handler yields.
                        e.IsFirstLogin = false;
                    }
                    else
                    {
                        e.IsFirstLogin = true;
                    }
                }
                
                // Offline case: only a message box is shown. There is no status row, no sheet
                // change and no timer start.
                if (Utilities.CheckForInternetConnection())
                {
                    logger.Info("\r\n");
                    logger.Info(line);
                    logger.Info("Login Sync Started at : " +DateTime.UtcNow);
                    try
                    {

                        // Reset to true before the run. UnprotectExcel's catch sets it to false on
                        // the same registered manager, which turns the run into status 0.
                        pluginManager.SyncedProperly = true;
                        logger.Info("BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB   CAMPUID  BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB");
                        logger.Info("Current campaign UID : " + currentCampaignUID);
                        logger.Info("BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB   CAMPUID  BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB");

                        // DNCs are updated only for a returning user, judged after the contacts
                        // check.
                        if (!e.IsFirstLogin)
                        {
                            updateAndSyncManager.UpdateDNCs(currentEmployeeID, currentCampaignUID);
                        }
                        // Does the sheet and database work and starts the background timer. It
                        // catches its own exceptions, so a failure there reaches this method as
                        // SyncedProperly = false rather than as an exception.
                        await UnprotectExcel(e.IsFirstLogin, e.IsValidSheet);
                        Utilities.GetPluginManager(_empId, _campId).LastSyncDateTime = DateTime.UtcNow;
                        logger.Info(String.Format("Last Sync DateTime: {0}", DateTime.UtcNow));
                        DateTime utcTime = DateTime.UtcNow;
                        string strUtcTime = utcTime.ToString("yyyy-MM-dd HH:mm");
                        logger.Info("vvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvvv       pluginManager.SyncedProperly : " + pluginManager.SyncedProperly.ToString());
                        int sync_status = 0;
                        // Unlike the manual path, a failed login sync shows no message box. It
                        // records status 0 and leaves the stored last-sync time unchanged.
                        if (pluginManager.SyncedProperly)
                        {
                            logger.Info("Login Sync End at : " + DateTime.UtcNow);
                            pluginManager.UpdateLastSyncTime(strUtcTime);
                            logger.Info(line);
                            sync_status = 1;
                        }
                        DateTime SyncEndTime = DateTime.UtcNow;
                        pluginManager.SyncStatusInsert(sync_Type, SyncStartTime, SyncEndTime, sync_status);
                    }
                    catch (Exception ex)
                    {
                        UpdateActivityText("Exception Occured Please sync again");
                        Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                        logger.Info("Exception in ActiveSheetWrapper Calss Instance_OnLoginMessage method : \r\n" + ex);
                        UpdateActivityText("");
                    
                }
                }
                else
                {
                   
                    MessageBox.Show("There is an netwrok issue or server is down", "Network Issue", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
            catch(Exception ex)
            {
                UpdateActivityText("Exception Occured Please sync again");
                Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                logger.Info("Exception in ActiveSheetWrapper Calss Instance_OnLoginMessage method : \r\n" + ex);
                UpdateActivityText("");
            }
        }

        /// <summary>
        /// Sends a fixed-text mail synchronously over SMTP on port 587 with SSL, taking sender and
        /// credentials from app settings, then confirms with a message box. No catch surrounds the
        /// send, so a failure reaches the caller.
        /// </summary>
        public  void SendSyncStatus()
        {
          
                string push_recepient_email_address = "sync.status@mail.example";
                string subject = "Test";
                string message = "Test";
                MailMessage mail = new MailMessage();
                SmtpClient client = new SmtpClient("smtp.gmail.com");
                mail.From = new MailAddress(ConfigurationManager.AppSettings["FromEmail"]);
                mail.To.Add(push_recepient_email_address);
                mail.Subject = subject;
                mail.Body = message;
                client.Port = 587;
                client.Credentials = new System.Net.NetworkCredential(ConfigurationManager.AppSettings["Username"], ConfigurationManager.AppSettings["Password"]);
                client.EnableSsl = true;
                client.Send(mail);
                MessageBox.Show("mail Send");
            
        }
        /// <summary>
        /// Runs at the end of the login sheet work. It clears the busy indicator and sends a
        /// LoginMessage to the task pane registered for this employee and campaign.
        /// </summary>
        private void UpdateUI()
        {
            try
            {
                var pluginManager = Utilities.GetPluginManager(_empId, _campId);
                var viewContext = new ViewContext
                {
                    CampUID = pluginManager.CampUID,
                    EmployeeID = pluginManager.EmployeeID
                };
                Messenger.Default.Send(new ActivityMessage { IsActive = false }, viewContext);
                Messenger.Default.Send(new LoginMessage { }, viewContext);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateUI method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Shows text as the busy message on the matching task pane. IsActive is true in this
        /// message, so callers end the busy state with a separate IsActive = false message. Errors
        /// are logged and swallowed, so a failed status update does not abort the caller.
        /// </summary>
        public void UpdateActivityText(string text)
        {
            try
            {
                var pluginManager = Utilities.GetPluginManager(_empId, _campId);
                var viewContext = new ViewContext
                {
                    CampUID = pluginManager.CampUID,
                    EmployeeID = pluginManager.EmployeeID
                };
                Messenger.Default.Send(new ActivityMessage { IsActive = true, Message = text }, viewContext);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateActivityText method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Login-time sheet work. The sheet is unprotected before any write and its filter turned
        /// off before rows are added or sorted; filter and protection are restored last. After that
        /// the task pane is told login is done and the timer starts. With isValidSheet true, only
        /// the database update and the protection cycle run.
        /// </summary>
        private async Task UnprotectExcel(bool isFirstLogin, bool isValidSheet)
        {
            try
            {
                var pluginManager = Utilities.GetPluginManager(_empId, _campId);
                if (_workSheet != null)
                {
                    // Awaited so the sheet is unprotected before the filter change and the writes
                    // below.
                    await Task.Run(() => { Utilities.SetProtection(_workSheet, false); });
                    if (isValidSheet == false)
                    {
                        Utilities.SetCampaignContactsSheetAutoFilter(_workSheet, false);
                    }
                    // An active session that has not been synced gets a database update followed
                    // by a full update-and-sync; otherwise only the database update runs. Both are
                    // awaited, so the sheet is written only after the database work finishes.
                    if (!pluginManager.IsActiveSessionSynced() && pluginManager.IsActiveSession())
                    {
                        await UpdateDbAsync(pluginManager.EmployeeID, pluginManager.CampUID);
                        await UpdateAndSyncDbAsync(pluginManager.EmployeeID, pluginManager.CampUID);
                    }
                    else
                    {
                        await UpdateDbAsync(pluginManager.EmployeeID, pluginManager.CampUID);
                    }

                    if (isValidSheet == false)
                    {
                        if (isFirstLogin)
                        {
                            // The setting names a column: "B" puts the campaign UID into B1. An
                            // empty or missing setting skips this write.
                            string updateRangeStart = ConfigurationManager.AppSettings["UpdateRangeStart"];
                            if (!String.IsNullOrEmpty(updateRangeStart))
                                Utilities.SetTextintoExcel(_workSheet, updateRangeStart + "1", pluginManager.CampUID);

                            // Replaces the null that the login handler saved for a first login
                            // with the database's current last-sync value, read after the database
                            // update above.
                            Utilities.GetPluginManager(_empId, _campId).SaveLastSync(pluginManager.GetLastSyncTimeFromDB());
                            Utilities.AddCampaignHeaderRow(_workSheet);
                            // Loads rows only for the current week, between the start and end
                            // dates Utilities computes.
                            Utilities.AddDatafromDBtoExcel(_workSheet, Utilities.GetWeekStartDateInString(), Utilities.GetWeekEndDateInString());
                        }
                        else
                        {
                            // A returning user's existing rows are reordered by last contact date
                            // instead of reloaded.
                            Utilities.SortContactsBasedOnLastContactDate(_workSheet);
                        };
                    }
                    Utilities.SetCampaignContactsSheetAutoFilter(_workSheet, true);
                    // Protection is restored last so none of the writes above hit a protected
                    // sheet.
                    Utilities.SetProtection(_workSheet, true);
                    UpdateUI();
                    // Background sync starts only once a login sync has got this far.
                    InitiateTimer();
                }
            }
            catch (Exception ex)
            {
                UpdateActivityText("Exception Occured Please sync again");
                Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                // Marks the run failed on the registered manager, which the login handler reads to
                // write status 0. A failure here skips InitiateTimer, so no background timer
                // starts.
                Utilities.GetPluginManager(_empId, _campId).SyncedProperly = false;
                logger.Info("Exception in ActiveSheetWrapper Calss UnprotectExcel method : \r\n" + ex);
                UpdateActivityText("");
            }
        }

        /// <summary>
        /// Stops the previous timer and creates a new one. Elapsed fires on a thread-pool thread
        /// and repeats until the timer is disabled.
        /// </summary>
        private void InitiateTimer()
        {
            try
            {
                StopTimer();
                aTimer = new System.Timers.Timer();
                aTimer.Elapsed += OnTimedEvent;
                // With ServerSyncTime 0 the timer is created but never enabled. Minutes become
                // milliseconds: 2.5 gives 60 * 2.5 * 1000 = 150000. A negative value makes the
                // Interval setter throw, which the catch logs.
                if (ServerSyncTime != 0)
                {
                    aTimer.Interval = 60 * ServerSyncTime * 1000;
                    aTimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss InitiateTimer method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Runs on each timer tick: the full update-and-sync, then clearing the busy indicator. It
        /// checks neither connectivity nor SyncedProperly and records no status row. A tick can
        /// start while an earlier tick or a manual sync is still running.
        /// </summary>
        private async void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                PluginManager pluginManager;
                pluginManager = Utilities.GetPluginManager(_empId, _campId);
                int currentEmployeeID = pluginManager.EmployeeID;
                var currentCampaignUID = pluginManager.CampUID;
                    await UpdateAndSync(currentEmployeeID, currentCampaignUID);
                    var viewContext = new ViewContext
                    {
                        CampUID = pluginManager.CampUID,
                        EmployeeID = pluginManager.EmployeeID
                    };
                    Messenger.Default.Send(new ActivityMessage { IsActive = false }, viewContext);
                 

            }
            catch (Exception ex)
            {
                Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                logger.Info("Exception in ActiveSheetWrapper Calss OnTimedEvent method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Runs UpdateAndSyncManager.UpdateAndSync on a thread-pool thread. The await is inside the
        /// try, so a manager exception is caught, reported and logged here, and the returned task
        /// still completes normally. The int IDs callers pass widen to double.
        /// </summary>
        public async Task UpdateAndSync(double employeeId, string campUid)
        {
            try
            {
                await Task.Run(() =>
                {
                    UpdateAndSyncManager updateAndSyncManager = new UpdateAndSyncManager();
                    updateAndSyncManager.UpdateAndSync(employeeId, campUid);
                });
            }
            catch (Exception ex)
            {
                UpdateActivityText("Exception Occured Please sync again");
                Evvavex.Core.BusinessLogic.BugsnagManager.Instance.Notify(ex);
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateAndSync method : \r\n" + ex);
                UpdateActivityText("");
            }
        }

        /// <summary>
        /// Returns the task without awaiting it. Exceptions thrown by the manager are stored in the
        /// task and come out at the caller's await rather than in this catch.
        /// </summary>
        private Task UpdateAndSyncDbAsync(double employeeId, string campUid)
        {
            try
            {
                return Task.Run(() =>
                {
                    UpdateAndSyncManager updateAndSyncManager = new UpdateAndSyncManager();
                    updateAndSyncManager.UpdateAndSync(employeeId, campUid);
                   

                });
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateAndSyncDbAsync method : \r\n" + ex);
                return null;
            }
        }

        /// <summary>
        /// Synchronous counterpart of UpdateAndSyncDbAsync. It runs on the calling thread and logs
        /// failures instead of rethrowing.
        /// </summary>
        private void UpdateAndSyncDb(double employeeId, string campUid)
        {
            try
            {
                UpdateAndSyncManager updateAndSyncManager = new UpdateAndSyncManager();
                updateAndSyncManager.UpdateAndSync(employeeId, campUid);
              
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateAndSyncDb method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Same pattern as UpdateAndSyncDbAsync but for UpdateDb. A manager exception surfaces at
        /// the caller's await, where UnprotectExcel catches it.
        /// </summary>
        private Task UpdateDbAsync(double employeeId, string campID)
        {
            try
            {
                return Task.Run(() =>
                {

                    UpdateAndSyncManager updateAndSyncManager = new UpdateAndSyncManager();
                    updateAndSyncManager.UpdateDb(employeeId, campID);
                });
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateDbAsync method : \r\n" + ex);
                return null;
            }
        }

        /// <summary>
        /// Runs UpdateDb on the calling thread; failures are logged, not rethrown.
        /// </summary>
        private void UpdateDb(double employeeId, string campID)
        {
            try
            {
                logger.Info("UpdateDb");
                UpdateAndSyncManager updateAndSyncManager = new UpdateAndSyncManager();
                updateAndSyncManager.UpdateDb(employeeId, campID);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss UpdateDb method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Disables the current timer and drops the reference, so no further ticks are scheduled. A
        /// tick already running finishes on its own.
        /// </summary>
        private void StopTimer()
        {
            try
            {
                if (aTimer != null)
                {
                    aTimer.Enabled = false;
                    aTimer = null;
                }


            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss StopTimer method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Returns the wrapped sheet, which may be null.
        /// </summary>
        public Excel.Worksheet GetSheet()
        {
            try
            {
                return _workSheet;
            }
            catch (Exception ex)
            {
                logger.Info("Exception in ActiveSheetWrapper Calss GetSheet method : \r\n" + ex);
                return null;
            }
        }
    }
}
