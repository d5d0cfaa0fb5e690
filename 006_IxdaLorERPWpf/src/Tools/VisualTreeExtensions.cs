using System.Windows;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.Tools
{
    public static class VisualTreeExtensions
    {
        /// <summary>The nearest ancestor of type T in the visual tree, or null.</summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = element == null ? null : VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
                if (parent is T found) return found;
            return null;
        }
    }
}
