// Stand-in for the host platform's controls (MapInfo.Controls, MapInfo.WPF.Controls and
// MapInfo.StyleResources.Converters), which can't be had: the docking manager and the window
// containers, with only the members the program calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using MapInfo.Application;
using Syncfusion.Windows.Tools.Controls;

namespace MapInfo.Controls
{
    /// <summary>
    /// The docking manager that the main window holds. It tells the host when a tool window comes
    /// to the front.
    /// </summary>
    public class MapInfoDockingManager : DockingManager
    {
        public MapInfoDockingManager()
        {
            Current = this;
        }

        /// <summary>
        /// The docking manager the host opens its tool windows in.
        /// </summary>
        internal static MapInfoDockingManager Current { get; private set; }

        /// <summary>
        /// Sets the named docking property of the window's control from its string form.
        /// </summary>
        public static void SetDockingManagerPropertyInternal(WindowInfo window, string name, string value)
        {
            var property = FindProperty(name);
            if (property != null && window.UserControl != null)
                window.UserControl.SetValue(property,
                    TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
        }

        /// <summary>
        /// The named docking property of the window's control; null for a name it doesn't know.
        /// </summary>
        public static object GetDockingManagerPropertyInternal(IWindowInfo window, string name)
        {
            var control = (window as WindowInfo)?.UserControl;
            var property = FindProperty(name);
            return control == null || property == null ? null : control.GetValue(property);
        }

        private static DependencyProperty FindProperty(string name)
        {
            return typeof(DockingManager).GetField(name + "Property", BindingFlags.Public | BindingFlags.Static)
                ?.GetValue(null) as DependencyProperty;
        }

        /// <summary>
        /// Reads back what the main window saved and applies each entry to its tool window.
        /// </summary>
        public void LoadDockState(XmlReader reader)
        {
            var entries = (List<DockingParams>) CreateDefaultXmlSerializer(typeof(List<DockingParams>)).Deserialize(reader);
            foreach (var entry in entries)
            {
                var control = FindWindow(entry.Name);
                if (control == null)
                    continue;
                SetTopMost(control, entry.TopMost);
                SetState(control, entry.State);
            }
        }

        protected internal override void OnWindowActivated(FrameworkElement control)
        {
            var window = MapInfoApplication.Instance?.Windows.OfType<WindowInfo>().FirstOrDefault(w => w.UserControl == control);
            if (window != null)
                MapInfoApplication.Instance.Events.OnFrontWindowChanged(window);
        }
    }

    /// <summary>
    /// A tool window's docking parameters, as the docking state file holds them.
    /// </summary>
    public class DockingParams
    {
        public DockingParams()
        {
        }

        /// <summary>
        /// The parameters of the control as it stands; the flag is the host's own and plays no part
        /// in the stand-in.
        /// </summary>
        public DockingParams(FrameworkElement control, bool isDocument)
        {
            Name = control.Name;
            State = DockingManager.GetState(control);
            TopMost = DockingManager.GetTopMost(control);
        }

        public string Name { get; set; }

        public string State { get; set; }

        public bool TopMost { get; set; }
    }

    /// <summary>
    /// The container a tool window's control lives in; its name is the tool window's name.
    /// </summary>
    public class ToolWindowContainer : ContentControl
    {
        public object DocumentContent
        {
            get => Content;
            set => Content = value;
        }
    }

    /// <summary>
    /// The container a document window's control lives in.
    /// </summary>
    public class DocumentWindowContainer : ContentControl
    {
        public double ContentHeight => (Content as FrameworkElement)?.ActualHeight ?? 0;
    }
}

namespace MapInfo.WPF.Controls
{
    public static class MapInfoControlCustomPropertiesExtended
    {
        /// <summary>
        /// The help topic of a control; null by default.
        /// </summary>
        public static readonly DependencyProperty ContextHelpIdProperty = DependencyProperty.RegisterAttached(
            "ContextHelpId", typeof(int?), typeof(MapInfoControlCustomPropertiesExtended), new PropertyMetadata(null));
    }
}

namespace MapInfo.StyleResources.Converters
{
    public static class StyleKeyToMediaColorProvider
    {
        /// <summary>
        /// The colour of the resource found under the key from the element: a Color, or a
        /// SolidColorBrush's colour.
        /// </summary>
        public static Color Convert(string key, FrameworkElement element)
        {
            var resource = element.FindResource(key);
            return resource is SolidColorBrush brush ? brush.Color : (Color) resource;
        }
    }
}
