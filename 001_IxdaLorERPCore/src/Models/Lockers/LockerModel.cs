/*
 * Holds a measure unit pair, barcode, sale price and box quantity.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.Lockers;
public class LockerModel
{
    public KeyValuePair MeasureUnit { get; set; }
    public string Barcode { get; set; }
    public decimal SalsePrice { get; set; }
    public int QuantityOfBox { get; set; }
}
