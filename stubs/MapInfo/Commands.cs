// Stand-in for the host platform's commands (MapInfo.Commands and MapInfo.MiPro.Controls), which
// can't be had, with only the members the program calls. Its licence checks always refuse.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MapInfo.Commands
{
    public static class ApplicationCommands
    {
        public static readonly RoutedUICommand SaveCurrentWorkspace = new RoutedUICommand("Save Workspace",
            nameof(SaveCurrentWorkspace), typeof(ApplicationCommands),
            new InputGestureCollection { new KeyGesture(Key.S, ModifierKeys.Control) });
    }

    public static class MapBasicCommand
    {
        public static MapBasicCommandController CommandController { get; } = new MapBasicCommandController();
    }

    /// <summary>
    /// Stands in for the licence check, which always refuses.
    /// </summary>
    public class MapBasicCommandController
    {
        public bool IsFeatureLicensed(string featureName, bool showMessage) => false;

        public bool IsCommandLicensed(int commandId) => false;
    }

    public class MapInfoCommand
    {
        public string Category { get; set; }

        public string Text { get; set; }

        public ImageSource SmallIcon { get; set; }

        public string ToolTip { get; set; }
    }

    public static class MapInfoCommandExtensions
    {
        /// <summary>
        /// The command of a command enum value, from its Category and Description; null for a
        /// value that has neither. Its icon is a blank 16x16 image.
        /// </summary>
        public static MapInfoCommand GetCommand(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var category = field?.GetCustomAttribute<CategoryAttribute>();
            var description = field?.GetCustomAttribute<DescriptionAttribute>();
            if (category == null || description == null)
                return null;

            return new MapInfoCommand
            {
                Category = category.Category,
                Text = value.ToString(),
                SmallIcon = BitmapSource.Create(16, 16, 96, 96, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4),
                ToolTip = description.Description
            };
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowInMoreCommandsAttribute : Attribute
    {
        public ShowInMoreCommandsAttribute(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class RibbonCommandProvider
    {
        public RibbonCommandProvider(string category, string text, ImageSource smallIcon, string toolTip)
        {
            Category = category;
            Text = text;
            SmallIcon = smallIcon;
            ToolTip = toolTip;
        }

        public string Category { get; }

        public string Text { get; }

        public ImageSource SmallIcon { get; }

        public string ToolTip { get; }
    }

    public static class RibbonCommandManager
    {
        private static readonly Dictionary<MapInfoCommand, RibbonCommandProvider> Registrations =
            new Dictionary<MapInfoCommand, RibbonCommandProvider>();

        public static void Register(MapInfoCommand command, RibbonCommandProvider provider)
        {
            Registrations[command] = provider;
        }
    }
}

namespace MapInfo.MiPro.Controls
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
