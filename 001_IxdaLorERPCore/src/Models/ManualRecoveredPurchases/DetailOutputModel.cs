namespace IxdaLor.ERP.Core.Models.ManualRecoveredPurchases
{
    /// <summary>
    /// One returned line for display, with item and unit as names.
    /// </summary>
    public class DetailOutputModel
    {
        public Guid Id { get; set; }
        public string Item { get; set; } = null!;
        public string MeasureUnit { get; set; } = null!;
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
    }
}
