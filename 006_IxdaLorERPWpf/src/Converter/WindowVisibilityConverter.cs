/*
 * Shows a view only when the binding's ConverterParameter names the view stored in
 * Common.ClickedView.
 */
using System;
using System.Windows;
using System.Windows.Data;
using IxdaLor.ERP.Wpf.ViewModel;

namespace IxdaLor.ERP.Wpf.Converter
{
	public class WindowVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The bound value is ignored; the result is Visible or Hidden, never Collapsed, and is
			// recomputed only when the binding updates.
			Visibility visible = parameter?.ToString() == Common.ClickedView ? Visibility.Visible : Visibility.Hidden;

			if (visible == Visibility.Hidden)
			visible = parameter?.ToString() == Common.ClickedView ? Visibility.Visible : Visibility.Hidden;
			return visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Visible maps back to true and any other state maps back to false.
			return (Visibility)value == Visibility.Visible;
		}

	}
}
