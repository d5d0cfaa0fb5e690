/*
 * Carries a payment amount and an optional merchant reference.
 */
namespace IxdaLor.ERP.Core.Models.Payments
{
    public class InputModel
    {
        public decimal Amount { get; set; }
        public string? MerchantReference { get; set; }
    }
}
