namespace IxdaLor.ERP.Core.Models.ManualRecoveredPurchases
{
    /// <summary>
    /// One returned line as entered: item unit, quantity and price.
    /// </summary>
    public class DetailInputModel
    {
        public Guid? Id { get; set; }
        public Guid ItemMeasureUnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
    }
}
