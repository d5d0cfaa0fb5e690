namespace IxdaLor.ERP.Core.Models.ManualRecoveredSales
{
    /// <summary>
    /// One returned line as entered: item unit, quantity, price and the batch expiry date.
    /// </summary>
    public class DetailInputModel
    {
        public Guid? Id { get; set; }
        public Guid ItemMeasureUnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }
}
