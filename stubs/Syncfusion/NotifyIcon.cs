// Stand-in for Syncfusion's WPF notify icon (paid, not to be had here): the icon is an element of
// the window and its balloon a popup, with only the members the program calls.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared
{
    public enum BalloonTipShapes
    {
        Rectangle,
        Balloon
    }

    public enum BalloonTipIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Shows the window's icon; the balloon opens when its text is filled and hides through
    /// HideBalloonTip.
    /// </summary>
    public class NotifyIcon : ContentControl
    {
        private readonly Popup _balloon = new Popup { Placement = PlacementMode.AbsolutePoint, StaysOpen = true };
        private readonly Border _balloonBorder = new Border { Background = Brushes.LightYellow, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(6) };
        private readonly DockPanel _header = new DockPanel();
        private readonly TextBlock _title = new TextBlock { FontWeight = FontWeights.Bold };
        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 300 };

        public NotifyIcon()
        {
            Background = Brushes.Transparent;
            // The icon is an image inside the window, bound to the nearest ancestor window's Icon,
            // whereas Syncfusion's NotifyIcon shows its icon in the Windows notification area.
            var icon = new Image { Width = 16, Height = 16 };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Window.Icon)) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1) });
            Content = icon;

            var close = new Button { Content = "x", Margin = new Thickness(8, 0, 0, 0) };
            close.Click += (s, e) => CloseButtonClick?.Invoke(this, EventArgs.Empty);
            DockPanel.SetDock(close, Dock.Right);
            _header.Children.Add(close);
            _header.Children.Add(_title);
            var body = new StackPanel();
            body.Children.Add(_header);
            body.Children.Add(_text);
            _balloonBorder.Child = body;
            _balloonBorder.MouseLeftButtonUp += (s, e) => Click?.Invoke(this, EventArgs.Empty);
            _balloon.Child = _balloonBorder;
        }

        public event EventHandler Click;
        public event EventHandler CloseButtonClick;
        public event EventHandler IconClick;
        public event EventHandler IconDoubleClick;
        public event CancelEventHandler BalloonTipHiding;

        public int ShowBalloonTipTime { get; set; }

        public int HideBalloonTipTime { get; set; }

        /// <summary>
        /// Stored only: this stub's balloon draws no icon, whereas Syncfusion's balloon shows the
        /// chosen information, warning or error icon beside its text.
        /// </summary>
        public BalloonTipIcon BalloonTipIcon { get; set; }

        public Visibility BalloonTipHeaderVisibility
        {
            set => _header.Visibility = value;
        }

        public BalloonTipShapes BalloonTipShape
        {
            set => _balloonBorder.CornerRadius = new CornerRadius(value == BalloonTipShapes.Balloon ? 8 : 0);
        }

        public bool ShowInTaskBar
        {
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public string BalloonTipTitle
        {
            set => _title.Text = value;
        }

        public string BalloonTipText
        {
            set
            {
                _text.Text = value;
                if (!string.IsNullOrEmpty(value))
                    _balloon.IsOpen = true;
            }
        }

        /// <summary>
        /// The screen point the balloon opens at.
        /// </summary>
        public Point BalloonTipLocation
        {
            set
            {
                _balloon.HorizontalOffset = value.X;
                _balloon.VerticalOffset = value.Y;
            }
        }

        public void HideBalloonTip()
        {
            var args = new CancelEventArgs();
            BalloonTipHiding?.Invoke(this, args);
            if (!args.Cancel)
                _balloon.IsOpen = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IconClick?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            IconDoubleClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
