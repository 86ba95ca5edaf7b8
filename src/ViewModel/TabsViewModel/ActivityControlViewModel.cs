using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LorleRix.UIMessages;

namespace LorleRix.ViewModel.TabsViewModel
{
    /// <summary>
    /// View model of the activity tab: the last activity text sent for its view context.
    /// </summary>
    public class ActivityControlViewModel : ViewModelBase
    {
        private Model.ViewContext _viewContext;
        private string _message;

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                this.RaisePropertyChanged(() => Message);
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
                // Like the other view models, registration runs on each assignment.
                Messenger.Default.Register<ActivityMessage>(this, ViewContext, OnActivityMessageReceived);
            }
        }

        private void OnActivityMessageReceived(ActivityMessage obj)
        {
            if (obj != null && !string.IsNullOrEmpty(obj.Message))
            {
                Message = obj.Message;
            }
        }
    }
}
