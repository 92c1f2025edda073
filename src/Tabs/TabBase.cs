using System;
using System.Windows;
using Syncfusion.Windows.Tools.Controls;

namespace GartaTix.Tabs
{
    /// <summary>
    /// The base of the ribbon's tabs.
    /// </summary>
    public abstract class TabBase : RibbonTab, IDisposable
    {
        /// <summary>
        /// Set before InitializeComponent, for the bindings the tab's XAML builds.
        /// </summary>
        public bool InitBinding { get; set; }

        /// <summary>
        /// Wire up any events for this tab
        /// </summary>
        public abstract void Subscribe();

        /// <summary>
        /// Unsubscribe to events
        /// </summary>
        public abstract void Unsubscribe();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clean up resources: when disposing, the tab's events are unsubscribed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Unsubscribe();
        }

        /// <summary>
        /// A split button that turns disabled closes its drop-down.
        /// </summary>
        protected void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SplitButton splitButton && !(bool) e.NewValue)
                splitButton.IsDropDownOpen = false;
        }
    }
}
