using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GartaTix.Utilities
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The image at the URI.
        /// </summary>
        public static ImageSource ToImageSource(this Uri uri)
        {
            return BitmapFrame.Create(uri);
        }

        /// <summary>
        /// The first descendant in the visual tree of type T with that name; null if none.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child is T element && element.Name == name ? element : child.FindChild<T>(name);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// The nearest ancestor of type T, through visual parents, else logical ones; null if none.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = (child is Visual ? VisualTreeHelper.GetParent(child) : null) ?? LogicalTreeHelper.GetParent(child);
            return parent == null ? null : parent as T ?? parent.FindParent<T>();
        }
    }
}
