// Stand-in for Syncfusion's WPF ribbon controls (paid, not to be had here): a plain ribbon built
// on WPF's own TabControl, with only the members the program calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Holds RibbonTab items; a File button opens and closes the backstage in place of the tabs.
    /// </summary>
    public class Ribbon : TabControl
    {
        static Ribbon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(typeof(Ribbon)));
        }

        public Backstage BackStage { get; set; }

        public ObservableCollection<ContextTabGroup> ContextTabGroups { get; } = new ObservableCollection<ContextTabGroup>();

        public event CancelEventHandler BackStageOpening;
        public event CancelEventHandler BackStageClosing;
        public event EventHandler BackStageClosed;

        /// <summary>
        /// Raised when another tab is checked.
        /// </summary>
        public event EventHandler SelectedTabChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_File") is ButtonBase file)
                file.Click += (s, e) => ToggleBackStage();
        }

        private void ToggleBackStage()
        {
            var args = new CancelEventArgs();
            if (BackStage.Visibility != Visibility.Visible)
            {
                BackStageOpening?.Invoke(this, args);
                if (!args.Cancel)
                    BackStage.Visibility = Visibility.Visible;
                return;
            }

            BackStageClosing?.Invoke(this, args);
            if (args.Cancel)
                return;
            BackStage.Visibility = Visibility.Collapsed;
            BackStageClosed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedTabChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SaveRibbonState(XmlWriter writer, string version)
        {
            writer.WriteStartElement("RibbonState");
            writer.WriteAttributeString("Version", version);
            writer.WriteAttributeString("CheckedTab", Items.OfType<RibbonTab>().FirstOrDefault(t => t.IsChecked)?.Name ?? "");
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A ribbon tab; its content is the RibbonBars it holds, side by side.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RibbonTab : TabItem
    {
        private readonly StackPanel _bars = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTab()
        {
            Content = _bars;
        }

        public UIElementCollection Items => _bars.Children;

        /// <summary>
        /// Checking a tab selects it in its ribbon, which unchecks the others.
        /// </summary>
        public bool IsChecked
        {
            get => IsSelected;
            set => IsSelected = value;
        }
    }

    /// <summary>
    /// A contextual tab group: a coloured label in the ribbon, shown while the group is visible.
    /// The tabs of the group bind their visibility to IsGroupVisible.
    /// </summary>
    public class ContextTabGroup : Label
    {
        public static readonly DependencyProperty IsGroupVisibleProperty = DependencyProperty.Register(
            nameof(IsGroupVisible), typeof(bool), typeof(ContextTabGroup),
            new PropertyMetadata(false, (d, e) => ((UIElement) d).Visibility = (bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public ContextTabGroup()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsGroupVisible
        {
            get => (bool) GetValue(IsGroupVisibleProperty);
            set => SetValue(IsGroupVisibleProperty, value);
        }

        public Color BackColor
        {
            set => Background = new SolidColorBrush(value);
        }
    }

    public class Backstage : TabControl
    {
        public Backstage()
        {
            Visibility = Visibility.Collapsed;
            TabStripPlacement = Dock.Left;
        }
    }

    public class BackstageTabItem : TabItem
    {
    }

    public class RibbonBar : ItemsControl
    {
    }

    public class DropDownMenuGroup : ItemsControl
    {
    }

    public class RibbonButton : Button
    {
    }

    public class RibbonComboBox : ComboBox
    {
    }

    /// <summary>
    /// A button that opens the DropDownMenuGroup it holds below itself.
    /// </summary>
    [ContentProperty(nameof(DropDown))]
    public class DropDownButton : ToggleButton
    {
        private readonly Popup _popup;

        public DropDownButton()
        {
            _popup = new Popup { PlacementTarget = this, StaysOpen = false };
            SetBinding(IsCheckedProperty, new Binding(nameof(Popup.IsOpen)) { Source = _popup, Mode = BindingMode.TwoWay });
        }

        public DropDownMenuGroup DropDown
        {
            get => (DropDownMenuGroup) _popup.Child;
            set => _popup.Child = value;
        }

        public bool IsDropDownOpen
        {
            get => _popup.IsOpen;
            set => _popup.IsOpen = value;
        }
    }

    public class SplitButton : DropDownButton, IDisposable
    {
        /// <summary>
        /// Closes the drop-down and lets go of its menu group.
        /// </summary>
        public void Dispose()
        {
            IsDropDownOpen = false;
            DropDown = null;
        }
    }
}
