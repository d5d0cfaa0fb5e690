/*
 * Shapes one stored purchase line for the edit form. It holds the item and unit as KeyValuePair,
 * an optional barcode and expiry date, prices in both currencies, the reductions, expenses and
 * sale price, and the sizing flag.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoicedetails
{
    /// <summary>
    /// One purchase invoice line loaded for editing, keeping the line, item and unit ids.
    /// </summary>
    public class CustemExtendOutputModel
    {
        public Guid Id { get; set; }
        public KeyValuePair Item { get; set; }
        public KeyValuePair MeasureUnit { get; set; }
        public string? Barcode { get; set; }
        /// <summary>
        /// Null when the stored line has no expiry date.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal Reduction { get; set; }
        public decimal Expenses { get; set; }
        public decimal LibyPrice { get; set; }
        public decimal TotallItemPriceLiby { get; set; }
        public decimal SalePrice { get; set; }
        public bool IsSizing { get; set; }
    }
}
