/*
 * Carries a ViewContext into the CampaignAccessViewModel held in DataContext: the dependency
 * property's change callback hands each new value to the control instance, which assigns it to the
 * view model.
 */
using LorleRix.Model;
using LorleRix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace LorleRix.Views {
    /// <summary>
    /// Interaction logic for CampaignAccessControl.xaml
    /// </summary>
    public partial class CampaignAccessControl : UserControl {

        /// <summary>
        /// Defaults to null, so the callback first fires when a non-null context is set; by then
        /// DataContext must be a CampaignAccessViewModel or the cast throws.
        /// </summary>
        public static readonly DependencyProperty ViewContextProperty = DependencyProperty
            .Register("ViewContext", typeof(ViewContext), typeof(CampaignAccessControl), 
            new PropertyMetadata(null, viewContextChanged));

        public ViewContext ViewContext {
            get {
                return (ViewContext)GetValue(ViewContextProperty);
            }
            set {
                SetValue(ViewContextProperty, value);
            }
        }

        private static void viewContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if(e.NewValue != e.OldValue) {
                (d as CampaignAccessControl).updateViewModelViewContext(e.NewValue as ViewContext);
            }
        }

        private void updateViewModelViewContext(ViewContext viewContext) {
            ((CampaignAccessViewModel)DataContext).ViewContext = viewContext;
        }

        public CampaignAccessControl() {
            InitializeComponent();
        }
    }
}
