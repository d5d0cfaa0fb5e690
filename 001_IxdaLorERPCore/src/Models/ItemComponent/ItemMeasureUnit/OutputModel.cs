/*
 * Output row for an item measure unit: row and unit ids, unit name, quantity, prices, the main
 * barcode, and AllBarcodes held as a single string.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public Guid MeasureUnitId { get; set; }
        public string MeasureUnitName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public string Barcode { get; set; }
        public string AllBarcodes { get; set; }
        public decimal LastPurchasePrice { get; set; }

        public decimal ThirdPrice { get; set; }
        public decimal SecondPrice { get; set; }
    }

}
