using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight.Ioc;
using Evvavex.Core.DAL.Interfaces.Managers;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Services;
using Evvavex.Core.Services.Interfaces;
using LorleRix.ViewModel.TabsViewModel;
using System;

namespace LorleRix.ViewModel
{
    /// <summary>
    /// Registers services and view models with SimpleIoc and hands out view model instances to the
    /// views.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // CommonServiceLocator resolves through SimpleIoc, so the properties below use the
            // same container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);




            SimpleIoc.Default.Register<ICampaignManager, CampaignManager>();
            SimpleIoc.Default.Register<IUserService, UserService>();
            SimpleIoc.Default.Register<ICampaignService, CampaignService>();



            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<CampaignAccessViewModel>();
            SimpleIoc.Default.Register<MainLoginViewModel>();

            // true creates CampaignViewModel at registration time instead of on first request.
            SimpleIoc.Default.Register<CampaignViewModel>(true);
            SimpleIoc.Default.Register<HomeViewModel>();
            SimpleIoc.Default.Register<LogoutControlViewModel>();
            SimpleIoc.Default.Register<MainTabViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel MainView
        {
            get
            {
                // A fresh GUID key makes SimpleIoc build a new instance on every read, so each
                // binding gets its own view model and never a shared one.
                return ServiceLocator.Current.GetInstance<MainViewModel>(Guid.NewGuid().ToString());
            }
        }
        public MainLoginViewModel MainLoginView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainLoginViewModel>(Guid.NewGuid().ToString());
            }
        }

        public LoginViewModel LoginView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LoginViewModel>(Guid.NewGuid().ToString());
            }
        }
        public CampaignAccessViewModel CampaignAccessView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CampaignAccessViewModel>(Guid.NewGuid().ToString());
            }
        }

        public MainTabViewModel MainTabView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainTabViewModel>(Guid.NewGuid().ToString());
            }
        }
        public CampaignViewModel CampaignView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CampaignViewModel>(Guid.NewGuid().ToString());
            }
        }
        public HomeViewModel HomeView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<HomeViewModel>(Guid.NewGuid().ToString());
            }
        }
        public ActivityControlViewModel ActivityControlView
        {
            get
            {
                // ActivityControlViewModel and LqpViewModel are not registered above; LqpViewModel
                // also needs a ViewContext constructor argument that is not registered.
                return ServiceLocator.Current.GetInstance<ActivityControlViewModel>(Guid.NewGuid().ToString());
            }
        }
        public LqpViewModel LqpView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LqpViewModel>(Guid.NewGuid().ToString());
            }
        }

        public LogoutControlViewModel LogoutControlView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LogoutControlViewModel>(Guid.NewGuid().ToString());
            }
        }


        public static void Cleanup()
        {

        }
    }
}
