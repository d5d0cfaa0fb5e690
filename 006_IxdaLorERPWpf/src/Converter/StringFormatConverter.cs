/*
 * Formats a quantity for display according to its unit name, in invariant culture.
 */
using System.Globalization;
using System.Windows.Data;

namespace IxdaLor.ERP.Wpf.Converter
{
    public class StringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2 &&
                values[0] is string unitName &&
                values[1] is double quantity)
            {
                // A unit name equal to this literal keeps up to three decimals (2.75 stays
                // "2.75"); other units round to a whole number (2.75 becomes "3").
                return unitName == "قطعة" ? FormatValue(quantity) : FormatValue(quantity, "0");
            }

            // Input of any other shape shows "0".
            return FormatValue(0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack is not supported in this converter.");
        }
        private string FormatValue(double value, string format = "0.###")
        {
            return $"{value.ToString(format, CultureInfo.InvariantCulture)}";
        }

    }
}
