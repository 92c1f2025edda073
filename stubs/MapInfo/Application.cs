// Stand-in for the host platform's application (MapInfo.Application and MapInfo.Types), which
// can't be had: its windows, events, commands and workspace, with only the members the program
// calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MapInfo.Commands;
using MapInfo.Controls;
using MapInfo.Tools;
using MapInfo.Types;
using MapInfo.WPF.Controls;

namespace MapInfo.Types
{
    public enum WindowType
    {
        MapInfo,
        Map,
        _3DMap,
        Table,
        Browser,
        PrintLayout,
        LegendDesigner,
        LegendDesignerMap,
        WorkspaceExplorer
    }

    public enum WindowProps
    {
        MultiWindowSelectMode,
        FloatWindowMode,
        FloatWindowState,
        FloatingWindowRect,
        WindowContentWidth,
        WindowContentHeight
    }
}

namespace MapInfo.Application
{
    /// <summary>
    /// The stand-in's own menu commands; their ids are run menu command ids.
    /// </summary>
    public enum HostCommand
    {
        [Category("Workspace"), Description("Saves the current workspace")]
        SaveWorkspace = 136,

        [Category("Workspace"), Description("Opens the workspace explorer"), ShowInMoreCommands(false)]
        OpenWorkspaceExplorer = 137
    }

    public class MapInfoApplication
    {
        private readonly Dictionary<int, ICommand> _runMenuCommands = new Dictionary<int, ICommand>();

        /// <summary>
        /// The command enum types whose values can be offered as commands.
        /// </summary>
        public static readonly Type[] _sMapBasicCommandList = { typeof(HostCommand) };

        public MapInfoApplication()
        {
            // Opening or closing a window changes the workspace.
            Windows.CollectionChanged += (s, e) => WorkspaceHandler.IsWorkspaceDirty = true;
        }

        /// <summary>
        /// Null until the program's start creates it.
        /// </summary>
        public static MapInfoApplication Instance { get; set; }

        public MapInfoEvents Events { get; } = new MapInfoEvents();

        public ObservableCollection<IWindowInfo> Windows { get; } = new ObservableCollection<IWindowInfo>();

        public void RegisterRunMenuCommand(int id, ICommand command)
        {
            _runMenuCommands[id] = command;
        }

        /// <summary>
        /// Runs the statements the program sends: "open window workspaceexplorer" and
        /// "run menu command N".
        /// </summary>
        public void RunMapBasicCommand(string statement, bool interactive, bool wait)
        {
            var words = statement.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.SequenceEqual(new[] { "open", "window", "workspaceexplorer" }))
                WorkspaceHandler.CreateToolWindow("Explorer", false, false);
            else if (words.Length == 4 && string.Join(" ", words.Take(3)) == "run menu command")
                _runMenuCommands[int.Parse(words[3])].Execute(null);
            else
                throw new ArgumentException("Unknown statement: " + statement, nameof(statement));
        }

        public void ShowContextHelp(int helpId)
        {
            MessageBox.Show("Help topic " + helpId, "Help");
        }
    }

    public class MapInfoEvents
    {
        public event EventHandler<IWindowInfo> FrontWindowChanged;

        internal void OnFrontWindowChanged(IWindowInfo window)
        {
            FrontWindowChanged?.Invoke(MapInfoApplication.Instance, window);
        }
    }

    public interface IWindowInfo
    {
        WindowType WindowType { get; }
    }

    public class WindowInfo : IWindowInfo
    {
        public WindowInfo(WindowType windowType, FrameworkElement userControl)
        {
            WindowType = windowType;
            UserControl = userControl;
            // Each window's help topic is its window type.
            userControl.SetValue(MapInfoControlCustomPropertiesExtended.ContextHelpIdProperty, (int) windowType);
        }

        public WindowType WindowType { get; }

        /// <summary>
        /// The window's container control.
        /// </summary>
        public FrameworkElement UserControl { get; }

        public bool IsDocumentWindow => UserControl is DocumentWindowContainer;

        public bool IsReparented { get; set; }

        public bool IsEmbedded { get; set; }

        public string LastTab { get; set; }

        public void Close(bool interactive)
        {
            MapInfoApplication.Instance.Windows.Remove(this);
            MapInfoDockingManager.Current?.RemoveWindow(UserControl);
        }
    }

    public static class WorkspaceHandler
    {
        private static readonly string WorkspaceFile =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Workspace.wor");

        public static bool IsWorkspaceDirty { get; internal set; }

        /// <summary>
        /// Creates the tool window known by that name ("Explorer") in the docking manager; false
        /// for a name it doesn't know.
        /// </summary>
        public static bool CreateToolWindow(string name, bool isHidden, bool isTopMost)
        {
            if (name != "Explorer")
                return false;

            var container = new ToolWindowContainer { Name = name, DocumentContent = new WorkspaceExplorer(), Width = 250 };
            MapInfoDockingManager.Current.Children.Add(container);
            Syncfusion.Windows.Tools.Controls.DockingManager.SetTopMost(container, isTopMost);
            Syncfusion.Windows.Tools.Controls.DockingManager.SetState(container, isHidden ? "Hidden" : "Dock");
            MapInfoApplication.Instance.Windows.Add(new WindowInfo(WindowType.WorkspaceExplorer, container));
            return true;
        }

        public static void SetWorkspaceClean()
        {
            IsWorkspaceDirty = false;
        }

        /// <summary>
        /// Writes the names of the open windows to the workspace file.
        /// </summary>
        public static void SaveWorkspace()
        {
            File.WriteAllLines(WorkspaceFile, MapInfoApplication.Instance.Windows.OfType<WindowInfo>()
                .Select(w => w.UserControl.Name));
        }
    }
}
