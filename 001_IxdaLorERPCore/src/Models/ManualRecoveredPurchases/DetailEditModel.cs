/*
 * Carries one stored purchase-return line for editing, with the line and unit ids as Guids and the
 * item and unit as names.
 */
namespace IxdaLor.ERP.Core.Models.ManualRecoveredPurchases
{
    public class DetailEditModel
    {
        public Guid Id { get; set; }
        public Guid ItemMeasureUnitId { get; set; }
        public string ItemName { get; set; } = null!;
        public string MeasureUnitName { get; set; } = null!;
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
    }
}
