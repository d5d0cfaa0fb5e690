/*
 * Describes one editable detail line: the item measure unit, display names, quantity, price,
 * total, an optional expiry date and an inventory detail link.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredSales
{
    public class DetailEditModel
    {
        public Guid Id { get; set; }
        public Guid ItemMeasureUnitId { get; set; }
        public string ItemName { get; set; } = null!;
        public string MeasureUnitName { get; set; } = null!;
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// TotalPrice is stored as its own field and is not computed here from Quantity and Price.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public Guid InventoryDetailId { get; set; }
    }
}
