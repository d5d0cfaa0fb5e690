/*
 * One line of a purchase invoice. It holds the parent invoice and item-unit ids with decimal
 * quantity, price and totals. ExpiryDate is a non-nullable DateTime, so it always holds some date.
 */
namespace IxdaLor.ERP.Core.Models.PurchaseInvoicedetails
{
    public interface IPurchaseInvoicedetailModel
    {
        public Guid PurchaseInvoiceId { get; set; }

        public Guid ItemMeasureUnitId { get; set; }

        public decimal Quantity { get; set; }

        public decimal TotelReduction { get; set; }

        public decimal TotalExpenses { get; set; }

        public decimal Price { get; set; }

        //تاريخ الصلاحية
        public DateTime ExpiryDate { get; set; }
    }
}
