/*
 * Input for one item measure unit, implementing IItemMeasureUnit: the unit id, its quantity, three
 * prices that start at zero and an optional barcode.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class InputModel:IItemMeasureUnit
    {
        public Guid MeasureUnitId { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; } = decimal.Zero;
        public decimal SecondPrice { get; set; } = decimal.Zero;
        public decimal ThirdPrice { get; set; } = decimal.Zero;
        public string? Barcode { get; set; }
    }
}
