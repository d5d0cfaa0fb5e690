namespace IxdaLor.ERP.Core.Models.PurchaseInvoicedetails
{
    /// <summary>
    /// One purchase invoice line as entered; PurchaseInvoiceDetailsId names the stored line when
    /// an existing invoice is edited.
    /// </summary>
    public class InputModel
    {
        public Guid PurchaseInvoiceDetailsId { get; set; }
        public Guid ItemId { get; set; }
        public string? ItemName { get; set; }
        public Guid MeasureUnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal LibyPrice { get; set; }
        public decimal Reduction { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal Expenses { get; set; }
        public decimal Net { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }
}
