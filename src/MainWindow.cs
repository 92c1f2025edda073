/*
 * Backs the main window's ribbon and docking behaviour. Opening the backstage reads license
 * details once, releases floating tool windows from this window's ownership and switches the title
 * bar colours; closing it restores ownership and colours. Startup helpers set up the notification
 * balloon and register command bindings, including a ribbon entry for each listed command value
 * with complete display data. Tool window layout and ribbon state are saved to and restored from
 * files: SaveDockingState writes the layout file that CreateToolWindows reads back, and a failed
 * load deletes that file. SetRibbonTab picks a tab for the front document window using fields
 * shared across calls (_currentSelectedTab, _lastTabByWindowType), and window properties are read
 * and written through the docking manager.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using MapInfo.Tools;
using System.Windows.Threading;
using MapInfo.Commands;
using GartaTix.Utilities;
using MapInfo.MiPro.Preferences;
using System.Windows.Controls.Primitives;
using MapInfo;
using MapInfo.Types;
using MapInfo.Application;
using System.Reflection;
using System.Windows.Interop;
using System.Xml;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Media.Animation;
using MapInfo.Controls;
using MapInfo.Core;
using System.Diagnostics.Eventing.Reader;
using System.IO.Compression;
using MiLicense = MapInfo.MiPro.MiLicense;
using Keyboard = System.Windows.Input.Keyboard;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using Binding = System.Windows.Data.Binding;
using BindingGroup = System.Windows.Data.BindingGroup;
using MapInfo.StyleResources;
using MapInfo.StyleResources.Converters;
using MapInfo.WPF.Controls;
using System.Xml.XPath;
using System.Windows.Media.Media3D;
using MapInfo.Served.Client;
using MapInfo.Constants;

namespace GartaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Resets the ribbon, depending on the backstage (de-)activation state.
        /// </summary>
        private void MainRibbon_BackStageOpening(object sender, CancelEventArgs e)
        {
            // The license and subscription panel is refreshed only when the backstage opens on
            // that tab, so its details are current each time it is shown.
            if (Equals(BackStage.SelectedItem, LiApiBackStageTabItem))
            {
                UpdateOfflineSubscriptionDetails();
                CommerceCloudUserInfoControl.UpdateUi();
            }
            // sender is cast straight to Ribbon, so this handler must only be attached to a
            // ribbon's event; any other sender throws here.
            var backStageTabItem = ((Ribbon) sender).BackStage.SelectedItem as FrameworkElement;
            if (backStageTabItem != null && backStageTabItem.Name == "BackStageTabItemAddins" && !backStageTabItem.IsVisible) //Bug 58289- Trying navigate to Tab item AddIns with hidden state. BackStageTabItemAddins name set in MainRibbon.xaml
                                                                                               //To resolve this issue, moving focus to backstage tab item once bact stage opens.
            {
                // The first backstage item is the fallback selection; if it is not a
                // BackstageTabItem the selection is left unchanged.
                var backstageTabsControl = ((Ribbon) sender).BackStage.Items[0] as BackstageTabItem;
                if (backstageTabsControl != null)
                    backstageTabsControl.IsSelected = true;
            }

            // License details are read at most once per window; the finally sets the flag even
            // when the read throws, so a failed read is not retried on later openings and its
            // exception still leaves this handler.
            if (!_bLicenseInfoInitDone)
            {
                //Initialize default values
                try
                {
                    MiLicense licenseInformation = MapInfoCore.GetLicenseInformation();
                    CurrentLicenseSerialNumber = licenseInformation.SerialNumber;
                    CurrentLicenseAccessCode = licenseInformation.AccessCode;
                    CurrentLicenseInformationString = licenseInformation.LicenseInformationString;
                    CurrentLicenseAdvancedTrialPeriodInformationString =
                        licenseInformation.AdvancedTrialPeriodInformationString;
                }
                finally
                {
                    _bLicenseInfoInitDone = true;
                }
            }

            // While the backstage covers the window, topmost behaviour is off and every floating
            // tool window is detached from this owner and activated, so none stays pinned above
            // the backstage; BackStageClosing reverses both steps.
            ToggleWindowTopmostBehavior(false);
            foreach (var window in System.Windows.Application.Current.Windows)
            {
                if (window is NativeFloatWindow floatWindow)
                {
                    floatWindow.Owner = null;
                    floatWindow.Activate();
                }
            }

            // The main window is activated after the loop so it ends up in front of the floating
            // windows that were just activated.
            Activate();

            // Title colours switch to the backstage resource keys; MainRibbon_BackStageClosed
            // switches them back.
            SetWindowTitleStyle("BackstageTitleBackground", "BackstageTitleForeground");

            // The open flag is set only after all the steps above have run.
            _isBackStageOpen = true;
        }
        
        private void MainRibbon_BackStageClosing(object sender, CancelEventArgs e)
        {
            // The flag is cleared first, then topmost behaviour returns and each floating window
            // is owned by this window again, so they float above it as before the backstage
            // opened.
            _isBackStageOpen = false;
            ToggleWindowTopmostBehavior(true);
            foreach (var window in System.Windows.Application.Current.Windows)
            {
                if (window is NativeFloatWindow floatWindow)
                {
                    floatWindow.Owner = this;
                    floatWindow.Activate();
                }
            }
        }

        private void MainRibbon_BackStageClosed(object sender, EventArgs e)
        {
            // Runs after the close has finished, restoring the title bar resource pair that
            // BackStageOpening replaced.
            SetWindowTitleStyle("RibbonWindowTitleBackground", "RibbonWindowTitleForeground");
        }

        private void InitializeNotificationWindow()
        {
            // The balloon starts with an empty title and text and an info icon, and is shown in
            // the taskbar at the location returned by StBackgroundTsk.
            NotificationWindow.ShowBalloonTipTime = 500;
            NotificationWindow.HideBalloonTipTime = 1000;
            NotificationWindow.BalloonTipHeaderVisibility = Visibility.Visible;
            NotificationWindow.BalloonTipShape = BalloonTipShapes.Balloon;
            NotificationWindow.ShowInTaskBar = true;
            NotificationWindow.BalloonTipTitle = "";
            NotificationWindow.BalloonTipText = "";
            NotificationWindow.BalloonTipIcon = BalloonTipIcon.Info;
            NotificationWindow.BalloonTipLocation = StBackgroundTsk.GetScreenCoordinate(false);
            // Click and CloseButtonClick share one handler, as do IconClick and IconDoubleClick;
            // DeInitializeNotificationWindow must detach exactly this set.
            NotificationWindow.Click += new EventHandler(NotificationWindow_Click);
            NotificationWindow.CloseButtonClick += new EventHandler(NotificationWindow_Click);
            NotificationWindow.IconClick += NotificationWindow_IconClick;
            NotificationWindow.IconDoubleClick += NotificationWindow_IconClick;
            NotificationWindow.BalloonTipHiding += new CancelEventHandler(NotificationWindow_BalloonTipHiding);
        }

        private void DeInitializeNotificationWindow()
        {
            // Removing a newly created delegate works because delegate removal matches on target
            // and method, not on the delegate instance.
            NotificationWindow.Click -= new EventHandler(NotificationWindow_Click);
            NotificationWindow.CloseButtonClick -= new EventHandler(NotificationWindow_Click);
            NotificationWindow.IconClick -= NotificationWindow_IconClick;
            NotificationWindow.IconDoubleClick -= NotificationWindow_IconClick;
            NotificationWindow.BalloonTipHiding -= new CancelEventHandler(NotificationWindow_BalloonTipHiding);
        }

        private void InitializeRibbonCommandManager()
        {
            try
            {
                // The non-public static method is looked up by reflection; GetMethod returns null
                // when no match exists, so _translateInput can be null afterwards, and the empty
                // catch covers reflection exceptions.
                _translateInput = typeof(CommandManager).GetMethod("TranslateInput",
                    BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            }
            catch
            {
                //Our translate input method is not available, invoke default code
            }

            // A class-level binding attaches the help command to every FrameworkElement in the
            // application, not only to elements inside this window.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(MapInfoHelp, HelpCommand_Executed));
            // Register Save current file as command bindings
            this.CommandBindings.Add(new CommandBinding(MapInfo.Commands.ApplicationCommands.SaveCurrentWorkspace,
                SaveCurrentWorkspaceCommand_OnExecuted, SaveCurrentWorkspaceCommand_OnCanExecute));

            // The run-menu entry calls the save handler directly with null event arguments, so
            // SaveCurrentWorkspaceCommand_OnExecuted has to accept a null second parameter.
            Application.RegisterRunMenuCommand(
                136,
                new MapInfo.MiPro.Controls.RelayCommand(o =>
                {
                    SaveCurrentWorkspaceCommand_OnExecuted(o, null);
                }));

            // Register close current document command binding
            this.CommandBindings.Add(new CommandBinding(CloseCurrentDocumentWindowCommand,
                (o, e) =>
                {
                    // When there is no last document window, the event stays unhandled and routing
                    // continues to other bindings.
                    if (LastDocumentWindow != null)
                    {
                        LastDocumentWindow.Close(false);
                        e.Handled = true;
                    }
                }));

            // The same save handlers are also bound on the ribbon's own CommandBindings, so the
            // command can be executed and queried when routed through the ribbon.
            MainRibbon.CommandBindings.Add(new CommandBinding(MapInfo.Commands.ApplicationCommands.SaveCurrentWorkspace,
                SaveCurrentWorkspaceCommand_OnExecuted, SaveCurrentWorkspaceCommand_OnCanExecute));

            // Every value of every enum type in the list is considered; a value is registered
            // unless its ShowInMoreCommands attribute exists with Value false. For example, a
            // value with no attribute is registered, and one marked false is skipped.
            foreach (var t in MapInfoApplication._sMapBasicCommandList)
            {
                foreach (var e in Enum.GetValues(t))
                {
                    // The attribute is read from the enum member whose name matches the value's
                    // ToString text.
                    var attribute =
                        e.GetType().GetMember(e.ToString()).First().GetCustomAttribute<ShowInMoreCommandsAttribute>();

                    if (attribute == null || attribute.Value)
                    {
                        // Values whose GetCommand returns null have no command and are skipped.
                        var cmd = ((Enum) e).GetCommand();
                        if (cmd != null)
                        {
                            try
                            {
                                RegisterMapInfoCommand(cmd);
                            }
                            catch (IOException ioe)
                            {
                                // Only IOException reaches this catch, because
                                // RegisterMapInfoCommand swallows every other exception; it is
                                // shown to the user under the invalid-image title.
                                System.Windows.MessageBox.Show(ioe.Message, Properties.Resources.MNU_Error_Invalid_Image,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                            }
                        }
                    }
                }
            }
        }

        private void RegisterMapInfoCommand(MapInfoCommand cmd)
        {
            try
            {
                // A command missing any of category, text, small icon or tooltip is not registered
                // at all, and no error is raised.
                if (cmd.Category != null && cmd.Text != null && cmd.SmallIcon != null && cmd.ToolTip != null)
                    RibbonCommandManager.Register(cmd, new RibbonCommandProvider(cmd.Category, cmd.Text, cmd.SmallIcon,
                        cmd.ToolTip));
            }
            catch (Exception e) when (!(e is IOException))
            {
            }
        }

        private void ApplyStyleFromConfiguration()
        {
            // Style configuration currently consists only of the contextual tab group colours.
            ApplyContextualTabGroupsBackColor();
        }
        
        private void ApplyContextualTabGroupsBackColor()
        {
            // Each of the four contextual tab groups takes its colour from a style key resolved
            // against this window; the unboxing cast requires the converter to return a Color.
            LayerTools.BackColor =
                (System.Windows.Media.Color)StyleKeyToMediaColorProvider.Convert("ContextualTabGroupLayerBackColor", this);
            LegendTools.BackColor =
                (System.Windows.Media.Color)StyleKeyToMediaColorProvider.Convert("ContextualTabGroupLegendBackColor", this);
            GridlineContextTabGroup.BackColor =
                (System.Windows.Media.Color)StyleKeyToMediaColorProvider.Convert("ContextualTabGroupGridlinesBackColor", this);
            MapTools.BackColor =
                (System.Windows.Media.Color)StyleKeyToMediaColorProvider.Convert("ContextualTabGroupMapBackColor", this);
        }

        //method to get all elements under the mouse
        private IEnumerable<UIElement> FindAllElementsUnderMouse(Point intersectingPoint, UIElement searchTree,
            UIElement subTree)
        {
            // Depth-first walk of the visual tree collecting elements that contain the point and
            // are either command sources or carry a context help id.
            var result = new List<UIElement>();

            // Children that are not FrameworkElements are passed down as null, so the walk stops
            // at them and their descendants are never searched.
            if (subTree == null)
            {
                return result;
            }

            for (var countVisual = 0; countVisual < VisualTreeHelper.GetChildrenCount(subTree); countVisual += 1)
            {
                var childVisual = VisualTreeHelper.GetChild(subTree, countVisual) as FrameworkElement;
                if (childVisual != null && searchTree != null)
                {
                    // The child's origin is mapped into searchTree coordinates, and its bounds use
                    // that origin with the child's ActualWidth and ActualHeight.
                    var childVisualPosition = childVisual.TransformToVisual(searchTree).Transform(new Point(0, 0));
                    var bounds = new Rect(childVisualPosition.X, childVisualPosition.Y, childVisual.ActualWidth,
                        childVisual.ActualHeight);

                    if (IsInBounds(intersectingPoint, bounds))
                    {
                        var id = childVisual.GetValue(MapInfoControlCustomPropertiesExtended.ContextHelpIdProperty);

                        if (childVisual is ICommandSource || id != null)
                        {
                            result.Add(childVisual);
                        }
                    }
                }

                // Descent happens whether or not the child matched, so results come in pre-order,
                // with an outer element listed before the matching elements inside it.
                result.AddRange(FindAllElementsUnderMouse(intersectingPoint, searchTree, childVisual));
            }

            return result;
        }

        private static bool IsInBounds(Point point, Rect bounds)
        {
            // All comparisons are strict, so a point on an edge is outside. For bounds Left 0 and
            // width 10, X values of 0 and 10 fail and 5 passes.
            return (point.X > bounds.Left && point.X < bounds.Right && point.Y < bounds.Bottom && point.Y > bounds.Top);
        }

        #region Dock state file

        /// <summary>
        /// deletes the docking xml file
        /// </summary>
        public void DeleteDockingStateFile()
        {
            try
            {
                // A missing file is a no-op, and errors from the delete are swallowed.
                if (File.Exists(DockStateFile))
                {
                    File.Delete(DockStateFile);
                }
            }
            catch (Exception)
            {
            }
        }

        public void DeleteRibbonStateFile()
        {
            try
            {
                // Same pattern as the docking file: a missing file is skipped and delete errors
                // are ignored.
                if (File.Exists(RibbonStateFile))
                    File.Delete(RibbonStateFile);
            }
            catch (Exception)
            {
            }
        }

        //Saves the docking state to a predefined location
        public void SaveDockingState()
        {
            try
            {
                // The layout file is created or overwritten at the full path of DockStateFile, as
                // indented UTF-8 XML.
                using (var textWriter = new XmlTextWriter(System.IO.Path.GetFullPath(DockStateFile), Encoding.UTF8))
                {
                    textWriter.Formatting = Formatting.Indented;

                    var dockingParamsList = new List<DockingParams>();
                    // Only non-document windows that have a user control and are not of
                    // WindowType.MapInfo go into the layout.
                    foreach (var wi in Application.Windows)
                    {
                        var window = wi as WindowInfo;
                        if (window != null && !window.IsDocumentWindow &&
                            window.UserControl != null &&
                            window.WindowType != WindowType.MapInfo)
                        {
                            try
                            {
                                // Create a DockingParams object for this userControl
                                dockingParamsList.Add(new DockingParams(window.UserControl, false));
                            }
                            catch (Exception ex)
                            {
                                // A window that cannot produce DockingParams is logged and left
                                // out, so the rest of the layout is still written.
                                EventLogMessage(string.Format(Properties.Resources.DockingState_SavingError_Message_Format,
                                    window.WindowType + " - " + ex.Message));
                            }
                        }
                    }

                    // Use the docking manager's serializer to generate the XML
                    Syncfusion.Windows.Tools.Controls.DockingManager.CreateDefaultXmlSerializer(typeof(List<DockingParams>)).Serialize(textWriter,
                        dockingParamsList);

                    // Flushed before the using block disposes the writer.
                    textWriter.Flush();
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening or serializing is logged to the event log rather than
                // thrown to the caller.
                EventLogMessage(string.Format(Properties.Resources.DockingState_SavingError_Message_Format, ex.Message));
            }
        }

        internal static void EventLogMessage(string msg)
        {
            try
            {
                // Writes an Error entry under a fixed event source name; any failure here, such as
                // a missing source or permission, is swallowed so logging never throws to callers.
                var log = new EventLog {Source = "MapInfo Pro"};
                log.WriteEntry(msg, EventLogEntryType.Error);
                log.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the MapInfo ribbon state to a predefined location  We save the state here for 2 reasons
        /// 1) the current user chooses to close MapInfo
        /// 2) the current user chooses to save the workspace
        /// </summary>
        public void SaveRibbonState()
        {
            try
            {
                // Nothing is written while the core's ignore-state flag is set.
                if (MapInfoCore._ignoreState == false)
                {
                    using (var xmlWriter = XmlWriter.Create(RibbonStateFile))
                    {
                        // The ribbon state is tagged with the ribbon state version constant as a
                        // string.
                        MainRibbon.SaveRibbonState(xmlWriter, MapInfoConstants.MapInfoRibbonStateVersion.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogMessage(string.Format(Properties.Resources.RibbonState_Error_Message_Format, ex.Message));
            }
        }

        #endregion

        public void ResetExplorerHeights()
        {
            // If no workspace explorer is found, mapLength keeps this default value, and that is
            // what gets written to the preferences below.
            var mapLength = new GridLength();
            var gridLengthConverter = new GridLengthConverter();
            // Only windows of type WorkspaceExplorer are visited, and their user controls are
            // examined.
            foreach (var explorer in MapInfoApplication.Instance.Windows.Select(iwi => iwi as WindowInfo)
                .Where(wi => wi.WindowType == WindowType.WorkspaceExplorer)
                .Select(wi => wi.UserControl))
            {
                // Only containers whose DocumentContent is a WorkspaceExplorer are resized.
                if ((explorer as ToolWindowContainer)?.DocumentContent is WorkspaceExplorer exp)
                {
                    var autoConversion = gridLengthConverter.ConvertFromString(WorkspaceExplorer.GridLengthAutoString);
                    if (autoConversion != null)
                    {
                        var autoHeight = (GridLength)autoConversion;
                        var topScrollViewerHeight = exp.TopScrollViewer.ActualHeight;
                        // The maps row gets half the top scroll viewer's current height, for
                        // example 400 becomes 200, while the tables, windows and connections rows
                        // are set to Auto.
                        mapLength = new GridLength(topScrollViewerHeight * 0.5);
                        exp.MapsRowHeight.Height = mapLength;
                        exp.TablesRowHeight.Height = autoHeight;
                        exp.WindowsRowHeight.Height = autoHeight;
                        exp.ConnectionsRowHeight.Height = autoHeight;
                    }
                }
            }

            // The preferences take mapLength from the last explorer processed, so with several
            // explorers the last one's value is saved.
            var workspaceExplorerPreferences = ProPrefs.WorkspaceExplorer;
            workspaceExplorerPreferences.MapsHeight = gridLengthConverter.ConvertToString(mapLength);
            workspaceExplorerPreferences.TablesHeight = WorkspaceExplorer.GridLengthAutoString;
            workspaceExplorerPreferences.WindowsHeight = WorkspaceExplorer.GridLengthAutoString;
            workspaceExplorerPreferences.ConnectionsHeight = WorkspaceExplorer.GridLengthAutoString;
        }
        
        /// <summary>
        /// Creates default empty tool windows giving the data instances required.
        /// </summary>
        /// <param name="file">default file loads the template</param>
        public bool CreateToolWindows(string file)
        {
            // Returns true only when a layout file was read and applied; it returns false when the
            // file is missing or loading fails.
            try
            {
                //do not load the layout - unless explicitly a file
                if (!File.Exists(file))
                {
                    // With no layout file, the workspace explorer is opened through a MapBasic
                    // command and activated, and no layout is applied.
                    Application.RunMapBasicCommand("open window workspaceexplorer", true, true);
                    DockingManager.ActivateWindow("Explorer");
                    return false;
                }
                // Dispatcher processing is suspended until the using block ends, so queued
                // dispatcher work does not run during the load.
                using (Dispatcher.DisableProcessing())
                {
                    var xmldoc = new XmlDocument();
                    xmldoc.Load(file); // This is generally a bug prone step due to layout versioning, i.e. this always needs looking at when layouts change
                    var dockingParamsNodes = xmldoc.SelectNodes("/ArrayOfDockingParams/DockingParams");
                    if (dockingParamsNodes != null)
                    {
                        foreach (XmlNode nd in dockingParamsNodes)
                        {
                            if (nd != null)
                            {
                                var nameNode = nd["Name"];
                                var stateNode = nd["State"];
                                // Only the exact text "Hidden" marks an entry as hidden, while
                                // TopMost is compared case-insensitively, so "TRUE" also counts as
                                // top most.
                                var isHidden = stateNode != null && stateNode.InnerText == "Hidden";
                                // A DockingParams entry without a TopMost element, as older
                                // layouts have, is not top most.
                                var isTopMost = nd["TopMost"]?.InnerText.ToLower() == "true";
                                // Entries without a Name, or whose tool window cannot be created,
                                // are removed from the document, so the docking manager later
                                // receives only windows that exist.
                                if (nameNode == null || !WorkspaceHandler.CreateToolWindow(nameNode.InnerText, isHidden, isTopMost))
                                {
                                    // Could not load tool window for some reason so remove parameters from collection
                                    nd.ParentNode?.RemoveChild(nd);
                                }
                            }
                        }
                    }

                    if (xmldoc.DocumentElement != null)
                    {
                        // The pruned document, not the file on disk, is what the docking manager
                        // loads.
                        var xmlreader = new XmlNodeReader(xmldoc.DocumentElement);
                        DockingManager.LoadDockState(xmlreader);

                        // When a new window is created, the active window change event is not fired hence the UI is not updated.
                        // Call UpdateUi throuh active window change method on binging explict to update the UI.
                        NotifyActiveWindowChanged();
                    }

                    // Success is reported only after the whole load has completed.
                    return true;
                }
            }
            catch (Exception e)
            {
                // A failed load is logged and the layout file is deleted, so the next start takes
                // the no-file path and opens the explorer instead.
                EventLogMessage(string.Format(Properties.Resources.DockingState_LoadingError_Message_Format, e.Message));
                DeleteDockingStateFile();
            }

            return false;
        }

        /// <summary>
        /// Climbs visual parents from the given element to the first element that is a command
        /// source or has a context help id; it returns null when the root is passed without a
        /// match.
        /// </summary>
        private UIElement findButtonBaseFromVisualTree(UIElement element)

        {
            if (element != null)
            {
                //GOING UP THE VISUAL TREE FROM THE RIBBON
                var id = element.GetValue(MapInfoControlCustomPropertiesExtended.ContextHelpIdProperty);

                if (element is ICommandSource || id != null)
                {
                    //HANDLES CASE WHERE USER HAS HIT DROP-DOWN OF THE RIBBONCOMBOBOX BUTTON FOR A STUDY AREA IN THE POINTS OF INTEREST CATEGORY
                    var button = findButtonBaseFromVisualTree(VisualTreeHelper.GetParent(element) as UIElement);
                    if (button is RibbonComboBox)
                    {
                        return button;
                    }
                    return element; // Element has a command so lets return it
                }

                // Call this method again with the elements visual parent
                return findButtonBaseFromVisualTree(VisualTreeHelper.GetParent(element) as UIElement);
            }

            // Return nothing
            return null;
        }

        /// <summary>
        /// Same upward search as the visual-tree version, but over logical parents and without the
        /// combo box rule.
        /// </summary>
        private UIElement findButtonBaseFromLogicalTree(UIElement element)
        {
            if (element != null)
            {
                //GOING UP THE LOGICAL TREE FROM THE RIBBONCOMBOBOX
                var id = element.GetValue(MapInfoControlCustomPropertiesExtended.ContextHelpIdProperty);

                if (element is ICommandSource || id != null)
                {
                    return element; // Element has a command so lets return it
                }

                // Call this method again with the elements logical parent
                return findButtonBaseFromLogicalTree(LogicalTreeHelper.GetParent(element) as UIElement);
            }

            // Return nothing
            return null;
        }

        /// <summary>
        /// Chooses and checks the ribbon tab for the front document window, using the tracking
        /// mode, the remembered tab for that window or window type, the document type's default tab
        /// and the currently selected tab, in that order of preference.
        /// </summary>
        public void SetRibbonTab()
        {
            string ribbonTabName = null;
            string defaultTabByDocumentType = null;

            try
            {
                // While contextual group visibility changes, the flag lets selection-change
                // handlers ignore the changes caused here; the finally clears it even if a step
                // throws.
                _ignoreRibbonSelectionChange = true;

                // The legend group is visible only when the active window is a legend designer,
                // and the property is assigned only when it actually changes.
                var showLegendDesignerGroup = ActiveWindow != null && ActiveWindow.WindowType == WindowType.LegendDesigner;
                if(LegendTools.IsGroupVisible != showLegendDesignerGroup)
                {
                    LegendTools.IsGroupVisible = showLegendDesignerGroup;
                }

                ShowLayerTools();

                ShowTabGroup(GridlineContextTabGroup, _gridlineSelected);
            }
            finally
            {
                _ignoreRibbonSelectionChange = false;
            }

            // Only worry about currently selected tab if a document window is at front.
            if (LastDocumentWindow != null)
            {
                // The tracking mode decides where the remembered tab comes from: the window's
                // LastTab, the per-type dictionary (TryGetValue leaves null when absent), or an
                // empty string for any other mode.
                switch (_tabTracking)
                {
                    case TabTrackingType.ByDocumentWindowId:
                        ribbonTabName = LastDocumentWindow.LastTab;
                        break;
                    case TabTrackingType.ByDocumentWindowType:
                        _lastTabByWindowType.TryGetValue(LastDocumentWindow.WindowType, out ribbonTabName);
                        break;
                    default:
                        ribbonTabName = String.Empty;
                        break;
                }

                // Document types not listed here leave the default tab null.
                switch (LastDocumentWindow.WindowType)
                {
                    case WindowType.Map:
                    case WindowType._3DMap:
                        defaultTabByDocumentType = MapTabName;
                        break;
                    case WindowType.Table:
                    case WindowType.Browser:
                        defaultTabByDocumentType = TableTabName;
                        break;
                    case WindowType.PrintLayout:
                        defaultTabByDocumentType = LayoutTabName;
                        break;
                    case WindowType.LegendDesigner:
                    case WindowType.LegendDesignerMap:
                        defaultTabByDocumentType = LegendTabName;
                        break;
                }

                // When tracking is on, a null remembered tab or an active gridline selection falls
                // back to the type's default; a stored empty string is not null, so it passes on
                // to the next block.
                if (_tabTracking != TabTrackingType.None)
                {
                    //We need to select a new tab because either we don't have a Tab for this document instance yet or the Tab
                    //we had selected doesn't exist - either way we need to select a new Tab
                    if (ribbonTabName == null || _gridlineSelected)
                    {
                        ribbonTabName = defaultTabByDocumentType;
                    }
                }
            }

            // Fallback when no name has been chosen yet. Mode None prefers the current tab, then
            // the type default; other modes prefer the current tab, then "TabHome". For example,
            // with type tracking, nothing stored and an unlisted window type, the name stays null
            // here and becomes the current tab or "TabHome".
            if (string.IsNullOrEmpty(ribbonTabName))
            {
                if (_tabTracking == TabTrackingType.None)
                    ribbonTabName = string.IsNullOrEmpty(_currentSelectedTab) ? defaultTabByDocumentType : _currentSelectedTab;
                else
                    ribbonTabName = string.IsNullOrEmpty(_currentSelectedTab) ? "TabHome" : _currentSelectedTab;
            }

            // The tab is found by exact Name match among the ribbon's items.
            var selectedRibbonTab = MainRibbon.Items.Cast<RibbonTab>().Where(item => item.Name.Equals(ribbonTabName))
                .FirstOrDefault();

            // A missing or non-visible tab is replaced by the document type's default tab; without
            // a default, the null or hidden tab is kept.
            if (selectedRibbonTab == null || selectedRibbonTab.Visibility != Visibility.Visible)
            {
                if (defaultTabByDocumentType != null)
                {
                    selectedRibbonTab = MainRibbon.Items.Cast<RibbonTab>()
                        .Where(item => item.Name.Equals(defaultTabByDocumentType)).FirstOrDefault();
                    ribbonTabName = defaultTabByDocumentType;
                }
            }

            if (LastDocumentWindow != null && LastDocumentWindow.IsReparented)
            {
                // For a reparented window neither the selection nor the stored tab names change,
                // since both happen only with a non-null tab.
                selectedRibbonTab = null; // Do not change the selected tab.
            }

            if (selectedRibbonTab != null)
            {  
                if (LastDocumentWindow != null)
                {
                    //Need to make sure we always store a string (even if its empty) rather
                    //than remove what is stored for this window type
                    _lastTabByWindowType[LastDocumentWindow.WindowType] = ribbonTabName;
                    LastDocumentWindow.LastTab = ribbonTabName;
                }

                // IsVisible also requires the tab to be rendered; the tab is checked and
                // OnSelectedRibbonTabChanged raised only when it was not already checked.
                if (selectedRibbonTab.IsVisible)
                {
                    _currentSelectedTab = selectedRibbonTab.Name;

                    if (!selectedRibbonTab.IsChecked)
                    {
                        selectedRibbonTab.IsChecked = true;

                        OnSelectedRibbonTabChanged(ribbonTabName);
                    }
                }
            }
        }

        public void SetApplicationTitle(string title)
        {
            // A null or whitespace title restores the default title resources and the core's
            // versioned title; any other title becomes both the window title and the core's title
            // string.
            if (String.IsNullOrWhiteSpace(title))
            {
                _mainWindowTitleRoot = DefaultTitleStringResource;
                MainWindowTitle = TitleStringResource;
                MapInfoCore.MapInfoTitleStringWithVersion = MICore.Instance.CoreController.GetTitleStringWithVersion();
            }
            else
            {
                _mainWindowTitleRoot = title;
                MainWindowTitle = _mainWindowTitleRoot;
                MapInfoCore.MapInfoTitleStringWithVersion = title;
            }
        }


        public void SetApplicationIcon(Uri icon)
        {
            // If the custom icon cannot be applied, the packaged default icon is used instead; the
            // fallback itself is not guarded.
            if(icon != null)
            {
                try
                {
                    UpdateApplicationIcon(icon);
                }
                catch
                {
                    UpdateApplicationIcon(new Uri("pack://application:,,,/Images/GartaTix.ico", UriKind.RelativeOrAbsolute));
                }
            }
            else
            {            
                UpdateApplicationIcon(new Uri("pack://application:,,,/Images/GartaTix.ico", UriKind.RelativeOrAbsolute)); //Default application window icon
            }
        }

        public void SetWorkspaceClean()
        {
            WorkspaceHandler.SetWorkspaceClean();
        }

        private void UpdateApplicationIcon(Uri icon)
        {
            // The window Icon and the template's system icon image show the same source; if the
            // template part is not found, only Icon changes.
            Icon = icon.ToImageSource();
            var part_SysIcon = this.FindChild<System.Windows.Controls.Image>("Part_SysIcon");
            if(part_SysIcon != null)
            {
                part_SysIcon.Source = Icon;
            }
        }

        public void SetWindowProperty(IWindowInfo win, WindowProps property, string value)
        {
            // A null window with MultiWindowSelectMode targets the last child of the title bar
            // panel. For example, "false" disables it at half opacity, "true" enables it at full
            // opacity, and unparseable text changes nothing.
            if (win == null && property == WindowProps.MultiWindowSelectMode)
            {
                //Set the Tile mapinfo mdi childwindows button state
                try
                {
                    bool bEnable = true;
                    if (bool.TryParse(value, out bEnable))
                    {
                        var panel = TitleBarPanel;
                        if (panel != null)
                        {
                            var btn = panel.Children[panel.Children.Count - 1];
                            if (btn != null)
                            {
                                btn.IsEnabled = bEnable;
                                btn.Opacity = bEnable ? 1 : 0.5;
                            }
                        }
                    }
                }
                catch
                {
                }

                return;
            }

            // Requests for something other than a WindowInfo, with a null value or for a window
            // without a user control are ignored.
            var windowInfo = win as WindowInfo;

            if (windowInfo == null || value == null)
            {
                return;
            }

            if (windowInfo.UserControl == null)
            {
                return;
            }

            using (Dispatcher.DisableProcessing())
            {
                // A null property name means the property has no docking equivalent, and the call
                // does nothing.
                var propertyName = GetDockPropertyName(property);

                if (propertyName != null)
                {
                    // Force float then state
                    if (propertyName.Equals("FloatWindowState", StringComparison.OrdinalIgnoreCase))
                    {
                        System.Windows.WindowState state;

                        try
                        {
                            state = (System.Windows.WindowState) Enum.Parse(typeof(System.Windows.WindowState), value, true);
                        }
                        catch
                        {
                            return;
                        }

                        // Make the window "float" if we are going to maximize or minimize the window
                        if (state != System.Windows.WindowState.Normal)
                            MapInfoDockingManager.SetDockingManagerPropertyInternal(windowInfo,
                                GetDockPropertyName(WindowProps.FloatWindowMode), "Float");

                        // Without a floating parent window the method returns here; otherwise
                        // execution falls through and the generic setter below also receives the
                        // property.
                        var floatWin = windowInfo.UserControl.FindParent<NativeFloatWindow>();
                        if (floatWin == null)
                            return;

                        floatWin.WindowState = state;
                    }

                    // Incoming floating rectangles are relative to the main window and are
                    // converted before reaching the docking manager; GetWindowProperty reverses
                    // this with GetFloatingWindowInnerRect.
                    if (propertyName.Equals("FloatingWindowRect", StringComparison.OrdinalIgnoreCase))
                    {
                        // Deal correctly with position of floating windows: window positions are relative to the MapInfo window - which can be moved very easily...but
                        // the docking manager positions the window in screen co-ords - so we need to adjust for that.
                        value = SetFloatingWindowOuterRect(windowInfo, value);
                    }

                    MapInfoDockingManager.SetDockingManagerPropertyInternal(windowInfo, propertyName, value);
                }
            }
        }

        public TReturnType GetWindowProperty<TReturnType>(IWindowInfo win, WindowProps property)
        {
            // The default of TReturnType is returned for anything other than a WindowInfo or for
            // properties with no docking name.
            TReturnType result = default(TReturnType);

            var windowInfo = win as WindowInfo;

            if (windowInfo == null)
            {
                return result;
            }

            var propertyName = GetDockPropertyName(property);

            if (propertyName != null)
            {
                // Content width and height come straight from the user control instead of the
                // docking manager.
                if (propertyName.Equals("WindowContentWidth", StringComparison.OrdinalIgnoreCase) &&
                    windowInfo.UserControl != null)
                {
                    return Convert<TReturnType>(windowInfo.UserControl.ActualWidth);
                }

                if (propertyName.Equals("WindowContentHeight", StringComparison.OrdinalIgnoreCase) &&
                    windowInfo.UserControl != null)
                {
                    // Document containers report ContentHeight rather than the control's full
                    // ActualHeight.
                    if (windowInfo.UserControl is DocumentWindowContainer docWin)
                    {
                        return Convert<TReturnType>(docWin.ContentHeight);
                    }

                    return Convert<TReturnType>(windowInfo.UserControl.ActualHeight);
                }

                result = Convert<TReturnType>(MapInfoDockingManager.GetDockingManagerPropertyInternal(win, propertyName));

                if (propertyName.Equals("FloatingWindowRect", StringComparison.OrdinalIgnoreCase))
                {
                    // Floating rectangles are converted back to coordinates relative to the main
                    // window, mirroring SetWindowProperty.
                    result = Convert<TReturnType>(GetFloatingWindowInnerRect(windowInfo, Convert<Rect>(result)));
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieves the client area of the window in pixels
        /// </summary>
        /// <returns>Rect with Height and Width in pixels</returns>
        public Rect GetApplicationClientRect()
        {
            // Stays Rect.Empty when the window has no presentation source, such as before it is
            // shown.
            var rect = Rect.Empty;

            //get the trueactual client area of the window.
            var edge = DockingManager.PointToScreen(new Point(0, 0));

            // PointToScreen gives the docking manager's origin in device pixels;
            // TransformFromDevice below converts it to device-independent units to match
            // ActualWidth and ActualHeight.
            var presentationSource = PresentationSource.FromVisual(this);

            if (presentationSource?.CompositionTarget != null)
            {
                var matrix = presentationSource.CompositionTarget.TransformFromDevice;
                var dpiEdge = matrix.Transform(edge);
                rect = new Rect
                {
                    X = dpiEdge.X,
                    Y = dpiEdge.Y,
                    Width = DockingManager.ActualWidth,
                    Height = DockingManager.ActualHeight
                };
            }
            return rect;
        }
    }
}
