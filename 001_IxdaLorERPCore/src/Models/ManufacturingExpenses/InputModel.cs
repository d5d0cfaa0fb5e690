/*
 * Describes one manufacturing expense: the expense and target account as key-value pairs, its
 * value, a payment type, a payment method and the paid value.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Shared;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Core.Models.ManufacturingExpenses
{
    public class InputModel
    {
        public KeyValuePair Expense { get; set; } = null!;
        public decimal Value { get; set; }
        public PaymentType PaymentType { get; set; }
        public KeyValuePair PaymentMethod { get; set; } = null!;
        public decimal PaidValue { get; set; }
        public KeyValuePair TargetAccount { get; set; } = null!;
    }
}
