/*
 * Holds a ViewContext in a bindable dependency property and passes it to no view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorleRix.Views {
    /// <summary>
    /// Interaction logic for TabPanel.xaml
    /// </summary>
    public partial class TabPanel : UserControl {
        /// <summary>
        /// Defaults to null and registers no change callback, so setting the value has no side
        /// effect in this class.
        /// </summary>
        public static readonly DependencyProperty ViewContextProperty = DependencyProperty
            .Register("ViewContext",typeof(Model.ViewContext), typeof(TabPanel), new PropertyMetadata(null));

        public Model.ViewContext ViewContext {
            get {
                return (Model.ViewContext)GetValue(ViewContextProperty);
            }
            set {
                SetValue(ViewContextProperty, value);
            }
        }

        public TabPanel() {
            InitializeComponent();
        }
    }
}
