/*
 * Defines an attached string property, Name, that any DependencyObject can carry, read through
 * GetName and written through SetName, defaulting to an empty string.
 */
using System.Windows;

namespace IxdaLor.ERP.Wpf.Tools
{
    public class DataGridUtil
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name", typeof(string), typeof(DataGridUtil), new UIPropertyMetadata(""));
        public static string GetName(DependencyObject obj)
        {
            return ((string)obj.GetValue(NameProperty));
        }
        public static void SetName(DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }
    }
}
