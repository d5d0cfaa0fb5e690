/*
 * One item measure unit: the unit as a KeyValuePair, its quantity, an optional barcode, the sale,
 * second and third prices and the last purchase price.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class ItemMeasureUnitModel
    {
        public KeyValuePair MeasureUnit { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public string? Barcode { get; set; }
        public decimal LastPurchasePrice { get; set; }
        public decimal SecondPrice { get; set; }
        public decimal ThirdPrice { get; set; }
    }
}
