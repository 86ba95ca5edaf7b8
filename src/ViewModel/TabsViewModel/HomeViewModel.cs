using System;
using System.Linq;
using Evvavex.Core.BusinessLogic;
using Evvavex.Core.DAL.Managers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using LorleRix.Extensions;
using LorleRix.Helpers;
using LorleRix.Model;
using LorleRix.UIMessages;

namespace LorleRix.ViewModel.TabsViewModel
{
    /// <summary>
    /// View model of the home tab: the campaign's targets and status counters from the local
    /// database, reloaded on UpdateUIMessage, the manual sync, and the LQP data once loaded.
    /// </summary>
    public class HomeViewModel : ViewModelBase
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private Model.ViewContext _viewContext;
        private Campaign _currentCampaign;
        private LqpViewModel _lqpView;

        public HomeViewModel()
        {
            SyncCommand = new RelayCommand(ExecuteSync);
        }

        public Campaign CurrentCampaign
        {
            get
            {
                return _currentCampaign;
            }
            set
            {
                _currentCampaign = value;
                this.RaisePropertyChanged(() => CurrentCampaign);
            }
        }

        public LqpViewModel LqpView
        {
            get
            {
                return _lqpView;
            }
            set
            {
                _lqpView = value;
                this.RaisePropertyChanged(() => LqpView);
            }
        }

        public Model.ViewContext ViewContext
        {
            get
            {
                return _viewContext;
            }
            set
            {
                _viewContext = value;
                // Registration runs on every assignment, so ViewContext should be set only once.
                Messenger.Default.Register<UpdateUIMessage>(this, ViewContext, obj => LoadCampaign());
                Messenger.Default.Register<LqpViewModel>(this, "LqpViewModel_" + ViewContext, obj => LqpView = obj);
                LoadCampaign();
            }
        }

        public RelayCommand SyncCommand { get; private set; }

        /// <summary>
        /// Asks the plugin manager to raise OnSyncManual, which the campaign sheet runs.
        /// </summary>
        public void ExecuteSync()
        {
            try
            {
                Utilities.GetPluginManager(ViewContext).SyncManual();
            }
            catch (Exception ex)
            {
                logger.Info("Exception in HomeViewModel Calss ExecuteSync method : " + "\r\n" + ex);
            }
        }

        /// <summary>
        /// Today's target is the campaigner target, the weekly one the weekly target; contacted
        /// counts the campaign's contacts that have been contacted.
        /// </summary>
        public void LoadCampaign()
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager(ViewContext);
                var stored = new CampaignManager().GetByCampaignId(pluginManager.ConnectionString, pluginManager.CampUID);
                if (stored != null)
                {
                    Campaign campaign = new[] { stored }.AsQueryable().ToCampaigns().First();
                    campaign.IsCurrent = true;
                    campaign.TodayTarget = stored.campaigner_target;
                    campaign.WeeklyTarget = stored.weekly_target;
                    campaign.Contacted = stored.number_of_contacts - stored.not_contacted;
                    CurrentCampaign = campaign;
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in HomeViewModel Calss LoadCampaign method : " + "\r\n" + ex);
            }
        }
    }
}
