/*
 * A bank list row: id, name defaulting to empty text, and its count of payment methods.
 */
using System;

namespace IxdaLor.ERP.Core.Models.Bank
{
    public class BankDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int PaymentMethodsCount { get; set; }
    }
}
