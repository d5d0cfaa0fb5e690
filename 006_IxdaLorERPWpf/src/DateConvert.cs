/*
 * A converter that XAML markup can use directly: a DateTime is shown as the binding culture's
 * short date and parsed back on edit. Any other value, or text that fails to parse, passes through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IxdaLor.ERP.Wpf
{
    /// <summary>
    /// XAML <c>Converter={local:DateConvert}</c>: a date shown as the culture's short date.
    /// </summary>
    public class DateConvert : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returning itself lets the markup extension serve as the converter instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.ToString("d", culture) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => DateTime.TryParse(value as string, culture, DateTimeStyles.None, out var date) ? date : value;
    }
}
