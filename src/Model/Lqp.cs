/*
 * Holds market, region, industry, decision-maker, target-list and revenue-range fields tied to a
 * campaign_id.
 */
using System;
using System.ComponentModel;

namespace LorleRix.Model
{
    class Lqp
    {
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public long id { get; set; }
        public string solution_market { get; set; }
        public string region { get; set; }
        public string target_industries { get; set; }
        public string decision_makers { get; set; }
        public string target_list { get; set; }
        public double revenue_min { get; set; }
        public double revenue_max { get; set; }
        public string pseudo_name { get; set; }
        public long campaign_id { get; set; }
        /// <summary>
        /// The class does not implement INotifyPropertyChanged, and none of its auto-properties
        /// calls OnPropertyChange. The event fires only when OnPropertyChange is called from
        /// outside.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChange(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));

            }
        }
    }
}
