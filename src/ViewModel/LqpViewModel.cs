/*
 * Loads the current campaign for one view context at construction and exposes its first lqp's
 * decision makers and region as comma-separated text. Update resolves the context's PluginManager
 * for the connection string and campaign UID, then queries CampaignManager. When a campaign comes
 * back, Update broadcasts this instance under the token "LqpViewModel_" plus the context. When no
 * campaign comes back, or anything throws, the two text properties stay unset and nothing is sent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using GalaSoft.MvvmLight;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Domain;
using Evvavex.Core.BusinessLogic;
using GalaSoft.MvvmLight.Messaging;
using LorleRix.Model;
using LorleRix.Helpers;

namespace LorleRix.ViewModel
{
    public class LqpViewModel : ViewModelBase
    {
        #region Variables

        private Model.ViewContext _viewContext;

        

        private ObservableCollection<Lqp> _lqps;

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties
        public Model.ViewContext ViewContext
        {
            get
            {
                return _viewContext;
            }

            set
            {
                _viewContext = value;
            }
        }

       
        private campaign _currentCampaign;
        public campaign CurrentCampaign
        {
            get
            {
                return _currentCampaign;
            }
            set
            {
                _currentCampaign = value;
                RaisePropertyChanged(()=> CurrentCampaign);
            }
        }

        /// <summary>
        /// Read by bindings as comma-separated text, already converted from the stored slash form
        /// by Update.
        /// </summary>
        public string _decisonMaker;
        public string DecisonMaker
        {
            get
            {
                return _decisonMaker;
            }

            set
            {
                _decisonMaker = value;
                RaisePropertyChanged(() => DecisonMaker);
            }
        }
        public string _region;
        public string Region
        {
            get
            {
                return _region;
            }

            set
            {
                _region = value;
                RaisePropertyChanged(() => Region);
            }
        }
        #endregion

        #region CTOR
        /// <summary>
        /// Construction is the only point where Update runs, so the values reflect the campaign as
        /// it was when this instance was created.
        /// </summary>
        public LqpViewModel(Model.ViewContext ViewContextValue)
        {

            ViewContext = ViewContextValue;
            Update();
        }
        #endregion



        #region Methods
        private void Update()
        {
            try
            {
                PluginManager pluginManager = Utilities.GetPluginManager(ViewContext);
                CampaignManager campaignManager = new CampaignManager();

                // A null result skips the whole block quietly, with no log entry and no message.
                CurrentCampaign = campaignManager.GetByCampaignId(pluginManager.ConnectionString, pluginManager.CampUID);
                if (CurrentCampaign != null)
                {
                    // An empty lqps list yields null here, and the next line then throws into the
                    // catch, so nothing is sent.
                    var lqp = CurrentCampaign.lqps.FirstOrDefault();
                    // Slashes become commas and are also written back to the entity itself:
                    // "A/B/C" becomes "A,B,C".
                    lqp.decision_makers = lqp.decision_makers.Replace("/", ",");
                    DecisonMaker = lqp.decision_makers;
                    lqp.region = lqp.region.Replace("/", ",");
                    Region = lqp.region;


                    // Sent only after both properties are set, so a receiver sees the converted
                    // values.
                    Messenger.Default.Send(this, "LqpViewModel_" + ViewContext);
                }
            }
            catch (Exception ex)
            {
                logger.Info("Exception in LqpViewModel Calss Update method : " + "\r\n" + ex);

            }
        }
        #endregion
    }
}
