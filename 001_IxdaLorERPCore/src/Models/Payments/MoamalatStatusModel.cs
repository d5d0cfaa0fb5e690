/*
 * Reports a payment check through IsApproved and IsConclusive flags plus optional references,
 * amount, status, PaidThrough and Raw strings, with only MerchantReference non-nullable.
 */
namespace IxdaLor.ERP.Core.Models.Payments
{
    public class MoamalatStatusModel
    {
        public bool IsApproved { get; set; }
        public bool IsConclusive { get; set; }
        public string? SystemReference { get; set; }
        public string? NetworkReference { get; set; }
        public string? Amount { get; set; }
        public string MerchantReference { get; set; } = string.Empty;
        public string? Status { get; set; }
        public string? PaidThrough { get; set; }
        public string? Raw { get; set; }
    }
}
