using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Receives a purchase invoice into a store: the store, payment, expenses and the totals as
    /// confirmed on receipt.
    /// </summary>
    public class ReceivedEditModel
    {
        public Guid UserId { get; set; }
        public Guid InventoryId { get; set; }
        public Guid PaymentMethodId { get; set; }
        public PaymentType Type { get; set; }
        public decimal PaidValue { get; set; }
        public decimal TotelPurchaseInvoice { get; set; }
        public decimal TotalPurchaseLiby { get; set; }
        public decimal NewExchangeRate { get; set; }
        public decimal TotelExpenses { get; set; }
        public List<PurchaseExpenses.InputModel> PurchaseExpenses { get; set; } = new();
    }
}
