/*
 * Sets up the MvvmLight SimpleIoc container and hands out view models to views. The constructor
 * points ServiceLocator at SimpleIoc.Default, registers the service and data types the view models
 * take in their constructors, and then registers the view models. Each property asks for an
 * instance under a fresh GUID key, so SimpleIoc builds a new object on every read. Each view
 * therefore gets its own view model and can set its own ViewContext on it.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Evvavex.Core.DAL.Interfaces.Managers;
using Evvavex.Core.DAL.Managers;
using Evvavex.Core.Services;
using Evvavex.Core.Services.Interfaces;
using LorleRix.ViewModel.TabsViewModel;
using System;

namespace LorleRix.ViewModel
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Backing field for Instance, created on first access.
        /// </summary>
        private static ViewModelLocator _instance;

        /// <summary>
        /// The one locator the views bind to; registering twice with SimpleIoc would throw.
        /// </summary>
        public static ViewModelLocator Instance
        {
            get { return _instance ?? (_instance = new ViewModelLocator()); }
        }

        public ViewModelLocator()
        {
            // Has to run before any property below calls ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);




            // Services are registered before the view models that depend on them. LoginViewModel
            // and CampaignAccessViewModel receive UserService through IUserService.
            SimpleIoc.Default.Register<ICampaignManager, CampaignManager>();
            SimpleIoc.Default.Register<IUserService, UserService>();
            SimpleIoc.Default.Register<ICampaignService, CampaignService>();



            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<CampaignAccessViewModel>();
            SimpleIoc.Default.Register<MainLoginViewModel>();

            // The true argument makes SimpleIoc create the default CampaignViewModel at
            // registration instead of on first request.
            SimpleIoc.Default.Register<CampaignViewModel>(true);
            SimpleIoc.Default.Register<HomeViewModel>();
            SimpleIoc.Default.Register<LogoutControlViewModel>();
            SimpleIoc.Default.Register<MainTabViewModel>();
            SimpleIoc.Default.Register<ActivityControlViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel MainView
        {
            get
            {
                // A new GUID key means a new MainViewModel on every read, so binding this property
                // twice gives two unrelated instances.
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
                return ServiceLocator.Current.GetInstance<ActivityControlViewModel>(Guid.NewGuid().ToString());
            }
        }
        public LqpViewModel LqpView
        {
            get
            {
                // LqpViewModel is not registered: it needs a ViewContext constructor argument, so
                // HomeView builds it for its own context.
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
