/*
 * Holds a payment method's required name, an optional bank account number and a discount
 * percentage.
 */
using System.ComponentModel.DataAnnotations;

namespace IxdaLor.ERP.Core.Models.PaymentMethods
{
    public class InputModel
    {
        public string Name { get; set; } = null!;
        public string? BankAccountNumber { get; set; }
        public decimal DiscountPercentage { get; set; }
    }
}
