namespace IxdaLor.ERP.Core.Models.PurchaseInvoicedetails
{
    /// <summary>
    /// One purchase invoice line for display, with item and unit as names; PriceLiby is the
    /// local-currency price with expenses left inside.
    /// </summary>
    public class OutputModel
    {
        public string ItemName { get; set; }
        public string MeasureUnitName { get; set; }
        public string? Barcode { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal TotalExpenses { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal Reduction { get; set; }
        public decimal PriceLiby { get; set; }
        public decimal TotallItemPriceLiby { get; set; }
        public decimal MeasureUnitSalsePrice { get; set; }
        public bool IsSizing { get; set; }
    }
}
