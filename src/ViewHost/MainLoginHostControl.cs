using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using log4net;
using LorleRix.Model;
using LorleRix.Views;

namespace LorleRix.ViewHost
{
    /// <summary>
    /// The Windows Forms control the task pane holds. It hosts the WPF MainPanel of one view
    /// context.
    /// </summary>
    public class MainLoginHostControl : UserControl
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MainLoginHostControl(ViewContext viewContext)
        {
            try
            {
                HostMainPanel(viewContext);
            }
            catch (Exception ex)
            {
                logger.Info("Exception in MainLoginHostControl Calss MainLoginHostControl method : \r\n" + ex);
            }
        }

        /// <summary>
        /// Kept out of the constructor: where WPF cannot load, a method naming its types fails as a
        /// whole, and the catch above then leaves an empty pane.
        /// </summary>
        private void HostMainPanel(ViewContext viewContext)
        {
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new MainPanel(viewContext) });
        }
    }
}
