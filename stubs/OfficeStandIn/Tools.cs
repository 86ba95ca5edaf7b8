// Stand-in for the VSTO runtime (Microsoft.Office.Tools, .Tools.Excel, .Tools.Ribbon): the add-in
// base class with its task panes and Startup/Shutdown events, and the factory interfaces. Load and
// Unload do what the runtime does when Excel loads and unloads the add-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        private readonly CustomTaskPaneCollection _customTaskPanes = new CustomTaskPaneCollection();

        protected AddInBase(Microsoft.Office.Tools.Excel.ApplicationFactory factory) { }

        public CustomTaskPaneCollection CustomTaskPanes { get { return _customTaskPanes; } }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize() { }

        protected virtual void FinishInitialization() { }

        /// <summary>Harness: what the runtime does on load (Initialize, FinishInitialization, then Startup).</summary>
        public void Load()
        {
            Initialize();
            FinishInitialization();
            var handler = Startup;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>Harness: what the runtime does on unload (raises Shutdown).</summary>
        public void Unload()
        {
            var handler = Shutdown;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>The add-in's task panes; they are only kept, nothing is shown.</summary>
    public sealed class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection() { }

        public int Count { get { lock (_panes) return _panes.Count; } }

        public CustomTaskPane Add(UserControl control, string title)
        {
            if (control == null) throw new ArgumentNullException("control");
            var pane = new CustomTaskPane(control, title);
            lock (_panes) _panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            lock (_panes) return _panes.Remove(customTaskPane);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator()
        {
            lock (_panes) return new List<CustomTaskPane>(_panes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class CustomTaskPane
    {
        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; private set; }
        public string Title { get; private set; }
        public int Width { get; set; }
        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
        public bool Visible { get; set; }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    public interface ApplicationFactory
    {
        Microsoft.Office.Tools.Ribbon.RibbonFactory GetRibbonFactory();
    }

    /// <summary>Harness: the factory a host passes to the add-in's constructor.</summary>
    public sealed class StandInApplicationFactory : ApplicationFactory
    {
        private sealed class StandInRibbonFactory : Microsoft.Office.Tools.Ribbon.RibbonFactory { }

        private readonly Microsoft.Office.Tools.Ribbon.RibbonFactory _ribbonFactory = new StandInRibbonFactory();

        public Microsoft.Office.Tools.Ribbon.RibbonFactory GetRibbonFactory() { return _ribbonFactory; }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface RibbonFactory { }

    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory) { }
    }
}
