/*
 * Input for a recovered purchase: invoice detail, payment account, paid value, user and date.
 */
namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class RecoveredPurchaseInputModel
    {
        public Guid InvoiceDetailId { get; set; }
        public Guid PaymentAccountId { get; set; }
        public decimal PaidValue { get; set; }
        public Guid UserId { get; set; }
        public DateTime Date { get; set; }
    }
}
