namespace IxdaLor.ERP.Core.Models.PurchaseInvoicedetails
{
    /// <summary>
    /// One purchase invoice line as entered; PurchaseInvoiceDetailsId names the stored line when
    /// an existing invoice is edited. A sale price of zero leaves that unit price unchanged.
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
        public decimal PiceSalePrice { get; set; }
        public decimal SecondPiceSalePrice { get; set; }
        public decimal ThirdPiceSalePrice { get; set; }
        public decimal BoxSalePrice { get; set; }
        public decimal SecondBoxSalePrice { get; set; }
        public decimal ThirdBoxSalePrice { get; set; }
        public bool IsSizing { get; set; }
    }
}
