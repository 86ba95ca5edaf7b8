/*
 * Takes its ViewContext through the constructor, not a dependency property, and after
 * InitializeComponent passes it to the MainViewModel in DataContext.
 */
using LorleRix.Model;
using System.Windows.Controls;

namespace LorleRix.Views {
    /// <summary>
    /// Interaction logic for MainPanel.xaml
    /// </summary>
    public partial class MainPanel : UserControl {

        public ViewContext ViewContext { get; private set; }

        public MainPanel(ViewContext viewContext) {
            this.ViewContext = viewContext;
            InitializeComponent();
            (this.DataContext as ViewModel.MainViewModel).ViewContext = this.ViewContext;
        }
    }
}
