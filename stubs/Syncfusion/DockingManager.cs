// Stand-in for Syncfusion's WPF docking manager (paid, not to be had here): docked tool windows
// stand side by side at its left, floating ones live in their own windows, with only the members
// the program calls.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Lays out the tool windows it holds; each window's docking properties are attached to its
    /// control. State is "Dock", "Float" or "Hidden".
    /// </summary>
    public class DockingManager : DockPanel
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached(
            "State", typeof(string), typeof(DockingManager), new PropertyMetadata("Dock", OnStateChanged));

        public static readonly DependencyProperty FloatWindowStateProperty = DependencyProperty.RegisterAttached(
            "FloatWindowState", typeof(WindowState), typeof(DockingManager), new PropertyMetadata(WindowState.Normal));

        public static readonly DependencyProperty FloatingWindowRectProperty = DependencyProperty.RegisterAttached(
            "FloatingWindowRect", typeof(Rect), typeof(DockingManager), new PropertyMetadata(default(Rect), OnFloatingWindowRectChanged));

        public static readonly DependencyProperty TopMostProperty = DependencyProperty.RegisterAttached(
            "TopMost", typeof(bool), typeof(DockingManager), new PropertyMetadata(false));

        public DockingManager()
        {
            LastChildFill = false;
        }

        public static string GetState(DependencyObject control) => (string) control.GetValue(StateProperty);

        public static void SetState(DependencyObject control, string value) => control.SetValue(StateProperty, value);

        public static bool GetTopMost(DependencyObject control) => (bool) control.GetValue(TopMostProperty);

        public static void SetTopMost(DependencyObject control, bool value) => control.SetValue(TopMostProperty, value);

        public static XmlSerializer CreateDefaultXmlSerializer(Type type) => new XmlSerializer(type);

        /// <summary>
        /// Brings the named tool window forward and makes it the active window.
        /// </summary>
        public void ActivateWindow(string name)
        {
            var control = FindWindow(name);
            if (control == null)
                return;
            if (control.Parent is Window window)
                window.Activate();
            else
                control.BringIntoView();
            OnWindowActivated(control);
        }

        /// <summary>
        /// Called when a tool window becomes the active window.
        /// </summary>
        protected internal virtual void OnWindowActivated(FrameworkElement control)
        {
        }

        /// <summary>
        /// The docked or floating tool window of that name.
        /// </summary>
        protected FrameworkElement FindWindow(string name)
        {
            return Children.OfType<FrameworkElement>()
                .Concat(System.Windows.Application.Current.Windows.OfType<NativeFloatWindow>()
                    .Where(w => w.Manager == this).Select(w => (FrameworkElement) w.Content))
                .FirstOrDefault(c => c != null && c.Name == name);
        }

        protected internal void RemoveWindow(FrameworkElement control)
        {
            if (control.Parent is NativeFloatWindow window)
            {
                window.Content = null;
                window.Close();
            }
            else
            {
                Children.Remove(control);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            var control = Children.OfType<FrameworkElement>().FirstOrDefault(c => c.IsMouseOver);
            if (control != null)
                OnWindowActivated(control);
        }

        /// <summary>
        /// "Float" moves the control into a window of its own, owned by the main window; any other
        /// state moves it back; "Hidden" hides it.
        /// </summary>
        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FrameworkElement) d;
            var floatWindow = control.Parent as NativeFloatWindow;
            var manager = floatWindow?.Manager ?? control.Parent as DockingManager;
            if (manager == null)
                return;

            var state = (string) e.NewValue;
            if (state == "Float" && floatWindow == null)
            {
                manager.Children.Remove(control);
                new NativeFloatWindow(manager, control).Show();
            }
            else if (state != "Float" && floatWindow != null)
            {
                floatWindow.Content = null;
                floatWindow.Close();
                manager.Children.Add(control);
            }

            control.Visibility = state == "Hidden" ? Visibility.Collapsed : Visibility.Visible;
        }

        private static void OnFloatingWindowRectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((FrameworkElement) d).Parent is NativeFloatWindow window)
                window.SetBounds((Rect) e.NewValue);
        }
    }

    /// <summary>
    /// The window a floating tool window lives in.
    /// </summary>
    public class NativeFloatWindow : Window
    {
        internal NativeFloatWindow(DockingManager manager, FrameworkElement control)
        {
            Manager = manager;
            Owner = Window.GetWindow(manager);
            Title = control.Name;
            Topmost = DockingManager.GetTopMost(control);
            Content = control;
            var rect = (Rect) control.GetValue(DockingManager.FloatingWindowRectProperty);
            if (rect.Width > 0 && rect.Height > 0)
                SetBounds(rect);
            else
                SizeToContent = SizeToContent.WidthAndHeight;
            WindowState = (WindowState) control.GetValue(DockingManager.FloatWindowStateProperty);

            // The floating rectangle follows the window as the user moves or sizes it.
            EventHandler keepRect = (s, e) => control.SetValue(DockingManager.FloatingWindowRectProperty, new Rect(Left, Top, ActualWidth, ActualHeight));
            LocationChanged += keepRect;
            SizeChanged += (s, e) => keepRect(s, e);
            Activated += (s, e) => manager.OnWindowActivated(control);
        }

        internal DockingManager Manager { get; }

        internal void SetBounds(Rect rect)
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = rect.X;
            Top = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
        }
    }
}
