/*
 * Rounds a decimal to three places, then strips trailing zeros from the result.
 */
namespace IxdaLor.ERP.Core.Extension
{
    public static class TrimDecimalExtensions
    {
        public static decimal TrimDecimal(this decimal value)
        {
            return decimal.Round(value, 3) / 1.0000000000000000000000000000m;
        }
    }
}
