/*
 * A measure unit with its quantity, price and barcode list. Each barcode has an optional id, a
 * value that defaults to empty and a default flag.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class ItemMeasureUnitBarcodsModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public List<MeasureUnitBarcodModel> MeasureUnitBarcods { get; set; } = new List<MeasureUnitBarcodModel>();
    }
    public class MeasureUnitBarcodModel
    {
        public Guid? Id { get; set; }
        public string Value { get; set; } = string.Empty;
        public bool IsDefault { get; set; }
    }
}
