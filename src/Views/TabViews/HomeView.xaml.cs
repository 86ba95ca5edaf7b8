/*
 * Drives the home tab. A ViewContext set on the control goes to the HomeViewModel in DataContext,
 * and link buttons start whatever their Tag names. Two buttons switch between the home widgets and
 * lqpPanel.
 */
using LorleRix.Model;
using LorleRix.ViewModel;
using LorleRix.ViewModel.TabsViewModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace LorleRix.Views.TabViews {
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl {
        public static readonly DependencyProperty ViewContextProperty = DependencyProperty
            .Register("ViewContext",typeof(ViewContext), typeof(HomeView), 
            new PropertyMetadata(null,viewContextChanged));

        public HomeView() {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e) {
            // Passes the Tag text to Process.Start, which opens it with the shell's default
            // handler; a button with no Tag throws on ToString.
            Process.Start((sender as Button).Tag.ToString());
        }

        public ViewContext ViewContext
        {
            get
            {
                return (ViewContext)GetValue(ViewContextProperty);
            }
            set
            {
                SetValue(ViewContextProperty, value);
            }
        }

        private static void viewContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                (d as HomeView).updateViewModelViewContext(e.NewValue as ViewContext);
            }
        }

        private void updateViewModelViewContext(ViewContext viewContext)
        {
            ((HomeViewModel)DataContext).ViewContext = viewContext;
        }
        
        /// <summary>
        /// Builds a new LqpViewModel from the given context on each call.
        /// </summary>
        private void updateLqpViewModelViewContext(ViewContext viewContext)
        {
             new LqpViewModel(viewContext);
        }


        private void AllLqp_Click(object sender, RoutedEventArgs e)
        {
            // The view model is built from the current context before the panel is shown.
            updateLqpViewModelViewContext(ViewContext);
            ShowLqpPanel();
        }

        private void home_Click(object sender, RoutedEventArgs e)
        {
            HideLqpPanel();
        }


        /// <summary>
        /// Restores the home layout. Hidden rather than Collapsed keeps the space of the hidden
        /// elements, and homeButton and allLqpButton always end in opposite states.
        /// </summary>
        public void HideLqpPanel()
        {

            lqpPanel.Visibility = Visibility.Hidden;
            todayTarget.Visibility = Visibility.Visible;
            weeklyTarget.Visibility = Visibility.Visible;
            campaignStatus.Visibility = Visibility.Visible;
            syncButton.Visibility = Visibility.Visible;
            homeButton.Visibility = Visibility.Hidden;
            allLqpButton.Visibility = Visibility.Visible;


        }

        /// <summary>
        /// Every element set here gets the opposite visibility of HideLqpPanel, so calling the two
        /// in turn flips the view back and forth.
        /// </summary>
        public void ShowLqpPanel()
        {

            lqpPanel.Visibility = Visibility.Visible;
            todayTarget.Visibility = Visibility.Hidden;
            weeklyTarget.Visibility = Visibility.Hidden;
            campaignStatus.Visibility = Visibility.Hidden;
            syncButton.Visibility = Visibility.Hidden;
            allLqpButton.Visibility = Visibility.Hidden;
            homeButton.Visibility = Visibility.Visible;


        }
    }
}
