using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MapInfo.Application;
using MapInfo.Core;
using MapInfo.Types;
using MapInfo.WPF.Controls;
using Syncfusion.Windows.Tools.Controls;

namespace GartaTix
{
    /// <summary>
    /// The main window's construction, state and handlers that MainWindow.cs relies on.
    /// </summary>
    public partial class MainWindow
    {
        private enum TabTrackingType
        {
            None,
            ByDocumentWindowId,
            ByDocumentWindowType
        }

        private const string MapTabName = nameof(TabMap);
        private const string TableTabName = nameof(TabTable);
        private const string LayoutTabName = nameof(TabLayout);
        private const string LegendTabName = nameof(TabLegend);

        public static readonly RoutedUICommand MapInfoHelp = new RoutedUICommand("Help", nameof(MapInfoHelp),
            typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.F1) });

        public static readonly RoutedUICommand CloseCurrentDocumentWindowCommand = new RoutedUICommand("Close",
            nameof(CloseCurrentDocumentWindowCommand), typeof(MainWindow),
            new InputGestureCollection { new KeyGesture(Key.F4, ModifierKeys.Control) });

        private readonly TabTrackingType _tabTracking = TabTrackingType.ByDocumentWindowId;
        private readonly Dictionary<WindowType, string> _lastTabByWindowType = new Dictionary<WindowType, string>();
        private readonly List<Window> _topmostWindowsHidden = new List<Window>();
        private MethodInfo _translateInput;
        private bool _bLicenseInfoInitDone;
        private bool _isBackStageOpen;
        private string _currentSelectedTab;
        private bool _gridlineSelected;
        private bool _ignoreRibbonSelectionChange;
        private string _mainWindowTitleRoot;
        private string _mainWindowTitle;
        private string _currentLicenseSerialNumber;
        private string _currentLicenseAccessCode;
        private string _currentLicenseInformationString;
        private string _currentLicenseAdvancedTrialPeriodInformationString;
        private string _offlineSubscriptionDetails;

        public MainWindow()
        {
            InitializeComponent();
            SetApplicationTitle(null);
            SetApplicationIcon(null);
            InitializeRibbonCommandManager();
            InitializeNotificationWindow();
            ApplyStyleFromConfiguration();
            Application.Events.FrontWindowChanged += Events_FrontWindowChanged;
            TabTable.Subscribe();

            Loaded += (s, e) => CreateToolWindows(DockStateFile);
            Closing += (s, e) =>
            {
                SaveDockingState();
                SaveRibbonState();
            };
            Closed += (s, e) =>
            {
                DeInitializeNotificationWindow();
                TabTable.Dispose();
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<string> SelectedRibbonTabChanged;

        /// <summary>
        /// The host application.
        /// </summary>
        public MapInfoApplication Application => MapInfoApplication.Instance;

        /// <summary>
        /// The window at the front.
        /// </summary>
        public WindowInfo ActiveWindow { get; private set; }

        /// <summary>
        /// The last document window that came to the front.
        /// </summary>
        public WindowInfo LastDocumentWindow { get; private set; }

        public string MainWindowTitle
        {
            get => _mainWindowTitle;
            set => SetProperty(ref _mainWindowTitle, value);
        }

        public string CurrentLicenseSerialNumber
        {
            get => _currentLicenseSerialNumber;
            set => SetProperty(ref _currentLicenseSerialNumber, value);
        }

        public string CurrentLicenseAccessCode
        {
            get => _currentLicenseAccessCode;
            set => SetProperty(ref _currentLicenseAccessCode, value);
        }

        public string CurrentLicenseInformationString
        {
            get => _currentLicenseInformationString;
            set => SetProperty(ref _currentLicenseInformationString, value);
        }

        public string CurrentLicenseAdvancedTrialPeriodInformationString
        {
            get => _currentLicenseAdvancedTrialPeriodInformationString;
            set => SetProperty(ref _currentLicenseAdvancedTrialPeriodInformationString, value);
        }

        public string OfflineSubscriptionDetails
        {
            get => _offlineSubscriptionDetails;
            set => SetProperty(ref _offlineSubscriptionDetails, value);
        }

        /// <summary>
        /// The docking state file, in the program's folder under the user's application data.
        /// </summary>
        public string DockStateFile => GetStateFilePath("DockingState.xml");

        /// <summary>
        /// The ribbon state file, in the program's folder under the user's application data.
        /// </summary>
        public string RibbonStateFile => GetStateFilePath("RibbonState.xml");

        private static string DefaultTitleStringResource => Properties.Resources.MainWindow_Title;

        private string TitleStringResource => _mainWindowTitleRoot;

        private static string GetStateFilePath(string fileName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GartaTix");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SetProperty(ref string field, string value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        #region Backstage

        /// <summary>
        /// Refreshes the account tab's subscription details from the host's licence information.
        /// </summary>
        private void UpdateOfflineSubscriptionDetails()
        {
            OfflineSubscriptionDetails = MapInfoCore.GetLicenseInformation().LicenseInformationString;
        }

        /// <summary>
        /// With false the floating windows that are topmost stop being so, and are remembered; with
        /// true those get it back.
        /// </summary>
        private void ToggleWindowTopmostBehavior(bool restore)
        {
            if (restore)
            {
                foreach (var window in _topmostWindowsHidden)
                    window.Topmost = true;
                _topmostWindowsHidden.Clear();
                return;
            }

            foreach (var window in System.Windows.Application.Current.Windows.OfType<NativeFloatWindow>().Where(w => w.Topmost))
            {
                window.Topmost = false;
                _topmostWindowsHidden.Add(window);
            }
        }

        /// <summary>
        /// The title strip takes the background and text brushes found under the keys.
        /// </summary>
        private void SetWindowTitleStyle(string backgroundKey, string foregroundKey)
        {
            TitleBarPanel.Background = (Brush) FindResource(backgroundKey);
            TextElement.SetForeground(TitleBarPanel, (Brush) FindResource(foregroundKey));
        }

        #endregion

        #region Notification

        /// <summary>
        /// The balloon or its close button was clicked: the balloon hides.
        /// </summary>
        private void NotificationWindow_Click(object sender, EventArgs e)
        {
            NotificationWindow.HideBalloonTip();
        }

        /// <summary>
        /// The icon was clicked: the main window comes back.
        /// </summary>
        private void NotificationWindow_IconClick(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Activate();
        }

        /// <summary>
        /// Title and text are cleared, so the next notification starts empty.
        /// </summary>
        private void NotificationWindow_BalloonTipHiding(object sender, CancelEventArgs e)
        {
            NotificationWindow.BalloonTipTitle = "";
            NotificationWindow.BalloonTipText = "";
        }

        #endregion

        #region Commands

        /// <summary>
        /// Context help for the control under the mouse: popup content is searched up its logical
        /// tree, anything else among the elements of this window under the mouse.
        /// </summary>
        private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var overElement = Mouse.DirectlyOver as UIElement;
            UIElement element;
            if (overElement != null && PresentationSource.FromVisual(overElement) != PresentationSource.FromVisual(this))
                element = findButtonBaseFromLogicalTree(overElement);
            else
                element = findButtonBaseFromVisualTree(FindAllElementsUnderMouse(Mouse.GetPosition(this), this, this).LastOrDefault());

            if (element?.GetValue(MapInfoControlCustomPropertiesExtended.ContextHelpIdProperty) is int helpId)
                Application.ShowContextHelp(helpId);
            e.Handled = true;
        }

        /// <summary>
        /// The host saves the workspace, the ribbon state is saved and the workspace is marked clean.
        /// </summary>
        private void SaveCurrentWorkspaceCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WorkspaceHandler.SaveWorkspace();
            SaveRibbonState();
            SetWorkspaceClean();
        }

        private void SaveCurrentWorkspaceCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WorkspaceHandler.IsWorkspaceDirty;
        }

        #endregion

        #region Ribbon tabs

        private void Events_FrontWindowChanged(object sender, IWindowInfo window)
        {
            ActiveWindow = window as WindowInfo;
            if (ActiveWindow != null && ActiveWindow.IsDocumentWindow)
                LastDocumentWindow = ActiveWindow;
            NotifyActiveWindowChanged();
        }

        private void NotifyActiveWindowChanged()
        {
            OnPropertyChanged(nameof(ActiveWindow));
            SetRibbonTab();
        }

        /// <summary>
        /// The layer tools show while a map window is active.
        /// </summary>
        private void ShowLayerTools()
        {
            ShowTabGroup(LayerTools, ActiveWindow != null && ActiveWindow.WindowType == WindowType.Map);
        }

        private static void ShowTabGroup(ContextTabGroup group, bool show)
        {
            group.IsGroupVisible = show;
        }

        private void OnSelectedRibbonTabChanged(string tabName)
        {
            SelectedRibbonTabChanged?.Invoke(this, tabName);
        }

        /// <summary>
        /// The tab the user checked becomes the current one and is remembered for the last document
        /// window.
        /// </summary>
        private void MainRibbon_SelectedTabChanged(object sender, EventArgs e)
        {
            if (_ignoreRibbonSelectionChange || !(MainRibbon.SelectedItem is RibbonTab tab))
                return;

            _currentSelectedTab = tab.Name;
            if (LastDocumentWindow != null)
            {
                LastDocumentWindow.LastTab = tab.Name;
                _lastTabByWindowType[LastDocumentWindow.WindowType] = tab.Name;
            }
        }

        #endregion

        #region Window properties

        /// <summary>
        /// The docking property name of a window property; null for one the docking manager doesn't
        /// hold.
        /// </summary>
        private static string GetDockPropertyName(WindowProps property)
        {
            switch (property)
            {
                case WindowProps.FloatWindowMode:
                    return "State";
                case WindowProps.FloatWindowState:
                case WindowProps.FloatingWindowRect:
                case WindowProps.WindowContentWidth:
                case WindowProps.WindowContentHeight:
                    return property.ToString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// A floating window's rectangle relative to this window, in screen coordinates.
        /// </summary>
        private string SetFloatingWindowOuterRect(WindowInfo window, string value)
        {
            var rect = Rect.Parse(value);
            rect.Offset(Left, Top);
            return rect.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A floating window's rectangle in screen coordinates, relative to this window.
        /// </summary>
        private Rect GetFloatingWindowInnerRect(WindowInfo window, Rect rect)
        {
            rect.Offset(-Left, -Top);
            return rect;
        }

        /// <summary>
        /// The value as T: a string goes through T's type converter, any other value through its
        /// own; null gives T's default.
        /// </summary>
        private static T Convert<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T result)
                return result;
            if (value is string text)
                return (T) TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            return (T) TypeDescriptor.GetConverter(value).ConvertTo(null, CultureInfo.InvariantCulture, value, typeof(T));
        }

        #endregion
    }
}
