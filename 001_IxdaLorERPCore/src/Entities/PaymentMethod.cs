/*
 * Links an account to a bank with a bank account number and discount percentage, soft-deleted
 * through a flag.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums;
using System;

namespace IxdaLor.ERP.Core.Entities
{
    public class PaymentMethod
    {
        public PaymentMethod(Account account, Bank bank, string bankAccountNumber, decimal discountPercentage)
        {
            Account = account;
            Bank = bank;
            BankAccountNumber = bankAccountNumber;
            DiscountPercentage = discountPercentage;
            // PaymentType is always Check on creation, and no method in this class changes it.
            PaymentType = Models.Enums.PaymentMethod.PaymentType.Check;
            IsDeleted = false;
        }

        private PaymentMethod() { }

        public System.Guid Id { get; private set; }
        public System.Guid AccountId { get; private set; }
        public Account Account { get; private set; }
        public System.Guid BankId { get; private set; }
        public Bank Bank { get; private set; }
        public string BankAccountNumber { get; private set; }
        public IxdaLor.ERP.Core.Models.Enums.PaymentMethod.PaymentType PaymentType { get; private set; }
        public bool IsDeleted { get; private set; }
        /// <summary>
        /// Declared nullable, yet the constructor and Modify both take a plain decimal, so this
        /// class never stores null here.
        /// </summary>
        public decimal? DiscountPercentage { get; private set; }

        /// <summary>
        /// Modify keeps Account and PaymentType and does not check IsDeleted.
        /// </summary>
        public void Modify(Bank bank, string bankAccountNumber, decimal discountPercentage)
        {
            Bank = bank;
            BankAccountNumber = bankAccountNumber;
            DiscountPercentage = discountPercentage;
        }

        public void Remove()
        {
            IsDeleted = true;
        }
    }
}
