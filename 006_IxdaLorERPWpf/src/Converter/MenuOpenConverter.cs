/*
 * Decides whether a menu panel is open from a bound value. The strings true and false become
 * booleans, and any other text is compared with Common.OpenedPanelName.
 */
using IxdaLor.ERP.Wpf.ViewModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Converters;

namespace IxdaLor.ERP.Wpf.Converter
{
    public class MenuOpenConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The lowercased text is what gets compared below, including against OpenedPanelName;
            // null passes through unchanged.
            value = value != null ? value.ToString().ToLower() : null;
            if((string)value == "true") return true;
            if ((string)value == "false") return false;
            return (value != null ? value.ToString() : null) == Common.OpenedPanelName ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Compares the raw value's text, without lowercasing.
            return (value != null ? value.ToString() : null) == Common.OpenedPanelName;
        }

    }
}
