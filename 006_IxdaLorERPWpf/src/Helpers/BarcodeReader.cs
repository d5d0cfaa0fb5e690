using System.Linq;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Helpers
{
    /// <summary>
    /// Reads a scale label (EAN-13 weight barcode): the first seven digits are the item's
    /// barcode, the next five the weight in grams, the last the check digit.
    /// </summary>
    public static class BarcodeReader
    {
        public static (bool IsValid, string Barcode, decimal Quantity, string Message) ReadWeightItemBarcode(string text)
        {
            var code = text?.Trim();
            if (code is null || code.Length != 13 || !code.All(char.IsDigit))
                return (false, null, 0, TranslationSource.Instance["InvalidWeightBarcode"]);

            var quantity = int.Parse(code.Substring(7, 5)) / 1000m;
            if (quantity <= 0)
                return (false, null, 0, TranslationSource.Instance["InvalidWeightBarcode"]);

            return (true, code.Substring(0, 7), quantity, null);
        }
    }
}
