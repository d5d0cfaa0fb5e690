/*
 * Two converters between bool and Visibility for bindings, one direct and one inverted. Collapse
 * chooses whether the hiding state is Collapsed or Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace IxdaLor.ERP.Wpf.Converter
{
    class BoolToVisibleOrHidden : IValueConverter
    {
        public bool Collapse { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool; true gives Visible, false gives Collapsed or Hidden.
            return (bool)value ? Visibility.Visible : Collapse ? Visibility.Collapsed : Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-Visible state, Hidden or Collapsed, maps back to false.
            return (Visibility)value == Visibility.Visible ? true : false;
        }

    }

    class InverseBoolToVisibleOrHidden : IValueConverter
    {
        public bool Collapse { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Inverted: false shows the element and true hides it.
            return !(bool)value ?  Visibility.Visible : Collapse ? Visibility.Collapsed : Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps back inverted, so only Visible gives false.
            return (Visibility)value != Visibility.Visible ? true : false;
        }

    }
}
