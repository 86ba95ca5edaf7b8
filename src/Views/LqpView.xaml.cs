using System.Windows.Controls;

namespace LorleRix.Views {
    /// <summary>
    /// Interaction logic for LqpView.xaml
    /// </summary>
    public partial class LqpView : UserControl {
        /// <summary>
        /// There is no state in code-behind; the control is built from its XAML.
        /// </summary>
        public LqpView() {
            InitializeComponent();
        }
    }
}
