// Stand-in for the host platform's tools (MapInfo.Tools) and its sign-in service
// (MapInfo.Served.Client), which can't be had, with only the members the program calls.
using System.Windows;
using System.Windows.Controls;

namespace MapInfo.Tools
{
    /// <summary>
    /// The Explorer tool window: a row each for maps, tables, windows and connections.
    /// </summary>
    public class WorkspaceExplorer : UserControl
    {
        public const string GridLengthAutoString = "Auto";

        public WorkspaceExplorer()
        {
            var grid = new Grid();
            var rows = new[] { MapsRowHeight, TablesRowHeight, WindowsRowHeight, ConnectionsRowHeight };
            var headers = new[] { "Maps", "Tables", "Windows", "Connections" };
            for (var i = 0; i < rows.Length; i++)
            {
                grid.RowDefinitions.Add(rows[i]);
                var row = new StackPanel();
                row.Children.Add(new TextBlock { Text = headers[i], FontWeight = FontWeights.Bold });
                Grid.SetRow(row, i);
                grid.Children.Add(row);
            }
            TopScrollViewer = new ScrollViewer { Content = grid };
            Content = TopScrollViewer;
        }

        public ScrollViewer TopScrollViewer { get; }

        public RowDefinition MapsRowHeight { get; } = new RowDefinition();

        public RowDefinition TablesRowHeight { get; } = new RowDefinition();

        public RowDefinition WindowsRowHeight { get; } = new RowDefinition();

        public RowDefinition ConnectionsRowHeight { get; } = new RowDefinition();
    }

    public static class StBackgroundTsk
    {
        /// <summary>
        /// Where notifications appear: the bottom right of the work area. The flag is the host's
        /// own and plays no part in the stand-in.
        /// </summary>
        public static Point GetScreenCoordinate(bool forOwner)
        {
            return SystemParameters.WorkArea.BottomRight;
        }
    }
}

namespace MapInfo.Served.Client
{
    /// <summary>
    /// The account's user (a sign-in service, not rebuilt): no user is ever signed in.
    /// </summary>
    public class CommerceCloudUserInfoControl : UserControl
    {
        public void UpdateUi()
        {
            Content = "No user is signed in.";
        }
    }
}
