using MapInfo.Application;
using MapInfo.Commands;
using MapInfo.Types;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Documents;
using GartaTix.Controls;

namespace GartaTix.Tabs
{
    /// <summary>
    /// Convertor that converts the boolean value of a button visibility
    /// to visibility value based on whether the control parameter
    /// is licensed or not.
    /// </summary>
    public class LicensedVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Singleton Instance
        /// </summary>
        public static LicensedVisibilityConverter Instance = new LicensedVisibilityConverter();

        /// <summary>
        /// Convert from the boolean value to the enum value.
        /// </summary>
        /// <param name="value">boolean value</param>
        /// <param name="targetType">target type which should be Visibility</param>
        /// <param name="parameter">this should be a command Id</param>
        /// <param name="culture">culture</param>
        /// <returns>enum value corresponding to the boolean value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a true value is checked against the licence; false, null or a non-bool value
            // yields Visible, so this converter never hides a button the binding itself reports as
            // visible-false.
            if ((value is bool) && (bool)value)
            {
                string commandName = parameter as string;
                // A null, empty or whitespace parameter skips the licence check and keeps the
                // button visible. The false argument is passed through to IsFeatureLicensed
                // unchanged.
                if (!string.IsNullOrWhiteSpace(commandName) && !MapInfo.Commands.MapBasicCommand.CommandController.IsFeatureLicensed(commandName, false))
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Convert enum value to the boolean value of a button visibility.
        /// </summary>
        /// <param name="value">enum value</param>
        /// <param name="targetType">target type which should be boolean</param>
        /// <param name="parameter">this should be a command id</param>
        /// <param name="culture">culture</param>
        /// <returns>boolean value corresponding to the enum value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visibility cannot be mapped back to the licence state, so bindings using this
            // converter must be one-way.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Convertor that converts the boolean value of a button visibility
    /// to visibility value based on whether the command parameter
    /// is licensed or not.
    /// </summary>
    public class LicensedCommandVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Singleton Instance
        /// </summary>
        public static LicensedCommandVisibilityConverter Instance = new LicensedCommandVisibilityConverter();

        /// <summary>
        /// Convert from the boolean value to the enum value.
        /// </summary>
        /// <param name="value">boolean value</param>
        /// <param name="targetType">target type which should be Visibility</param>
        /// <param name="parameter">this should be a command Id</param>
        /// <param name="culture">culture</param>
        /// <returns>enum value corresponding to the boolean value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing or non-numeric parameter leaves the button visible; a parse failure or an
            // exception from the licence check is swallowed, so a binding error never hides a
            // button.
            if (parameter != null)
            {
                try
                {
                    // The parameter may be a string or a boxed number; ToString lets either form
                    // parse as the command id.
                    int commandId = int.Parse(parameter.ToString());
                    if (!MapInfo.Commands.MapBasicCommand.CommandController.IsCommandLicensed(commandId))
                    {
                        return Visibility.Collapsed;
                    }
                }
                catch
                {
                }
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Convert enum value to the boolean value of a button visibility.
        /// </summary>
        /// <param name="value">enum value</param>
        /// <param name="targetType">target type which should be boolean</param>
        /// <param name="parameter">this should be a command id</param>
        /// <param name="culture">culture</param>
        /// <returns>boolean value corresponding to the enum value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visibility cannot be mapped back to the licence state, so bindings using this
            // converter must be one-way.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Interaction logic for TableTab.xaml
    /// </summary>
    public partial class TableTab : TabBase
    {
        #region Dispose - Clean up resources
        private bool _disposed = false;

        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose call disposing the gallery split button twice.
            if (_disposed)
                return;

            try
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    TableFileOpenGallerySplitButton.Dispose();
                }
            }
            finally
            {
                // Set in finally so that even if the button's Dispose throws, this object counts
                // as disposed and the base class still releases its resources.
                _disposed = true;
                // Call base class implementation.
                base.Dispose(disposing);
            }
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public TableTab() : this(false)
        { }

        /// <summary>
        /// Constructor for Table Tab
        /// </summary>
        public TableTab(bool initBinding)
        {
            // Must be set before InitializeComponent, since the loaded XAML may read it while
            // building the bindings.
            InitBinding = initBinding;
            InitializeComponent();
        }

        /// <summary>
        /// Wire up any events for this tab
        /// </summary>
        public override void Subscribe()
        {
            // Without an application instance nothing is wired, and the browser groups keep their
            // XAML visibility until ShowTableTools is called directly.
            if (MapInfoApplication.Instance != null)
                MapInfoApplication.Instance.Events.FrontWindowChanged += new EventHandler<IWindowInfo>(Events_FrontWindowChanged);
        }

        /// <summary>
        /// Unsubscribe to events
        /// </summary>
        public override void Unsubscribe()
        {
            // Removing a fresh delegate works because delegates over the same method and target
            // compare equal, so this undoes the handler added in Subscribe.
            if (MapInfoApplication.Instance != null)
                MapInfoApplication.Instance.Events.FrontWindowChanged -= new EventHandler<IWindowInfo>(Events_FrontWindowChanged);
        }

        /// <summary>
        /// handle front window changed 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="winInfo"></param>
        internal void Events_FrontWindowChanged(object sender, IWindowInfo winInfo)
        {     
            // Only WindowInfo carries the reparent and embed flags used below; any other
            // IWindowInfo implementation, or null, is ignored and leaves the tab unchanged.
            var wi = winInfo as WindowInfo;

            if (wi != null)
            {
                UpdateForWindow(wi);
            }
        }

        /// <summary>
        /// Reparenting (dock or undock) and embedded non-table windows return early, so the browser
        /// groups keep whatever visibility they last had rather than being recomputed.
        /// </summary>
        private void UpdateForWindow(WindowInfo wi)
        {
            // Don't update for a reparenting operation as it
            // will create a lot of additional UI Updates (Dock and Undock is a reparenting)
            if (wi.IsReparented || (wi.IsEmbedded && wi.WindowType != WindowType.Table))
                return;

            ShowTableTools(wi.WindowType);
        }

        /// <summary>
        /// Show Table Tools
        /// </summary>
        /// <param name="winType">window type</param>
        public void ShowTableTools(WindowType winType)
        {
            // Whenever a non-graph table window is front in Pro (including embedded tables), the Browse commands are visible
            // Whenever a non-graph table window is front in MapInfo Pro, the Sorting and Query commands are visible
            BrowserTools.Visibility = winType == WindowType.Table ? Visibility.Visible : Visibility.Collapsed;
            // Both groups use the same test so they always appear and collapse together.
            BrowserSortFilter.Visibility = winType == WindowType.Table ? Visibility.Visible : Visibility.Collapsed;
        }
    }


    /// <summary>
    /// A reference to the layer
    /// </summary>
    public sealed class LayerReference
    {
        #region Constructor

        /// <summary>
        /// Initializes the <see cref="LayerReference"/> class.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="value">Value.</param>
        public LayerReference(string title, object value)
        {
            Title = title;
            Value = value;
        }

        #endregion Constructor

        #region Exposed Properties

        /// <summary>
        /// Title to display
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// Value associated with the layer reference
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get;
            private set;
        }

        #endregion Exposed Properties
    }
}
