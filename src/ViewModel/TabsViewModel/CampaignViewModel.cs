using GalaSoft.MvvmLight;

namespace LorleRix.ViewModel.TabsViewModel
{
    /// <summary>
    /// View model of the campaign tab; the tab shows the campaign of its view context.
    /// </summary>
    public class CampaignViewModel : ViewModelBase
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
