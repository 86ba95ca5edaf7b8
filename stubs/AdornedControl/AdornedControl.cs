// Stand-in for the AdornedControl library (a content control that shows an adorner, used as the
// loading overlay in MainPanel.xaml): an empty ContentControl, enough for the markup to compile.
namespace AdornedControl
{
    public class AdornedControl : System.Windows.Controls.ContentControl
    {
    }
}
