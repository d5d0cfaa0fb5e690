/*
 * Holds a measure unit key-value pair, a barcode, a decimal sales price and an integer box
 * quantity.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.OrigenNumbers
{
    public class OrigenNumberModel
    {        
        public KeyValuePair MeasureUnit { get; set; } = null!;
        public string Barcode { get; set; } = null!;
        public decimal SalsePrice { get; set; }
        public int QuantityOfBox { get; set; }
    }
}
