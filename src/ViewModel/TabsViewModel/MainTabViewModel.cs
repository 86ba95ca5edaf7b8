using GalaSoft.MvvmLight;

namespace LorleRix.ViewModel.TabsViewModel
{
    /// <summary>
    /// View model of the tab panel that holds the home, campaign, activity and logout tabs.
    /// </summary>
    public class MainTabViewModel : ViewModelBase
    {
        private Model.ViewContext _viewContext;

        public Model.ViewContext ViewContext
        {
            get
            {
                return _viewContext;
            }
            set
            {
                _viewContext = value;
                this.RaisePropertyChanged(() => ViewContext);
            }
        }
    }
}
