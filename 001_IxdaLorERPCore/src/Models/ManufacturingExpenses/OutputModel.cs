/*
 * Mirrors the expense InputModel field for field, returning the same expense, payment and target
 * account data.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ManufacturingExpenses
{
    public class OutputModel
    {
        public KeyValuePair Expense { get; set; } = null!;
        public decimal Value { get; set; }
        public PaymentType PaymentType { get; set; }
        public KeyValuePair PaymentMethod { get; set; } = null!;
        public decimal PaidValue { get; set; }
        public KeyValuePair TargetAccount { get; set; } = null!;
    }
}
