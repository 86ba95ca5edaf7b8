/*
 * Extends the domain campaign with four values whose setters raise PropertyChanged. Listeners such
 * as data bindings are told when the current flag, the weekly or daily target, or the contacted
 * count changes.
 */
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using Evvavex.Core.Domain;
namespace LorleRix.Model
{
    public class Campaign : Evvavex.Core.Domain.campaign, INotifyPropertyChanged
    {
        private bool _isCurrent;
        private long _weeklyTarget;
        private long _todayTarget;
        private long _contacted;
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                OnPropertyChange("IsCurrent");
            }
        }
        public  long WeeklyTarget
        {
            get { return _weeklyTarget; }
            set
            {
                _weeklyTarget = value;
                OnPropertyChange("WeeklyTarget");
            }

        }
        public long TodayTarget
        {
            get { return _todayTarget; }
            set
            {
                _todayTarget = value;
                OnPropertyChange("TodayTarget");
            }

        }
        public long Contacted
        {
            get { return _contacted; }
            set
            {
                _contacted = value;
                OnPropertyChange("Contacted");
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, and only when a handler is attached. Each
        /// setter above calls it on every assignment, even when the value is unchanged.
        /// </summary>
        public void OnPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));

            }
        }
    }
}
