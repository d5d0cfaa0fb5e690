using System;
using System.Globalization;
using System.Windows.Data;

namespace Specific.ERP.Wpf.ViewModel.ExChange
{
    /// <summary>
    /// Multi-binding converter: an amount (first value) followed by its currency sign (second
    /// value, when there is one).
    /// </summary>
    public class CurrencyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var amount = values.Length > 0 ? System.Convert.ToString(values[0], culture) : string.Empty;
            return values.Length > 1 && values[1] is string sign && sign.Length > 0 ? $"{amount} {sign}" : amount;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
