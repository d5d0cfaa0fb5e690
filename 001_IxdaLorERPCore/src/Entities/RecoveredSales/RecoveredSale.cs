/*
 * Header of a sales return against a sales invoice. It holds the returned total, the amount paid
 * back, the payment account and optional wallet, the branch and the returned lines. Unlike the
 * purchase return it keeps no remaining balance, so Total and PaidValue are stored exactly as
 * given. Lines are removed by id through RemoveSalesInvoiceDetails, and the department and wallet
 * are set by their own methods after construction.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Core.Entities.RecoveredSales
{
    public class RecoveredSale : AggregateRoot
    {
        public ICollection<RecoveredSaleDetail> RecoveredSaleDetails { get; private set; } = new HashSet<RecoveredSaleDetail>();
        /// <summary>
        /// Private, so only reflection-based tooling can build an instance without the
        /// constructor's values.
        /// </summary>
        private RecoveredSale() { }
        /// <summary>
        /// Takes the sales invoice by id only, so the SalesInvoice object itself is not assigned
        /// here. The details collection is kept as the same object the caller passed.
        /// </summary>
        public RecoveredSale(Guid salesInvoiceId, User user, int number, decimal total, DateTime date,
                             decimal paidValue, IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? paymentAccount,
                             ICollection<RecoveredSaleDetail> recoveredSaleDetails)
        {
            SalesInvoiceId = salesInvoiceId;
            User = user;
            Number = number;
            Total = total;
            Date = date;
            PaidValue = paidValue;
            PaymentAccount = paymentAccount;
            RecoveredSaleDetails = recoveredSaleDetails;
        }
        public Guid Id { get; private set; }
        public Guid SalesInvoiceId { get; private set; }
        public Entities.SalesInvoices.SalesInvoice SalesInvoice { get; private set; }

        public Guid UserId { get; private set; }
        public User User { get; private set; }

        public int Number { get; private set; }
        public decimal Total { get; private set; }
        public decimal PaidValue { get; private set; }
        public DateTime Date { get; private set; }
        public DateTime? CreatedAt { get; private set; }

        // ===== الفرع =====
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }

        // ===== الدفع خلال التصحيح المتأني (CORE-93/94/95) =====
        public Guid? PaymentAccountId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? PaymentAccount { get; private set; }
        /// <summary>مبالغ بالعملة الصعبة عبر محفظة عملة (غير محلية / صلة لاحقًا).</summary>
        public Guid? PaymentWalletId { get; private set; }
        public Wallet? PaymentWallet { get; private set; }

        public void SetWallet(Guid? paymentWalletId) => PaymentWalletId = paymentWalletId;
        /// <summary>
        /// Removes this return's own lines by their Id. SingleOrDefault throws if two lines share
        /// an id. An unmatched id passes null to Remove, which on a HashSet or List returns false
        /// and changes nothing.
        /// </summary>
        public void RemoveSalesInvoiceDetails(IEnumerable<Guid> salesInvoiceDetailIds)
        {
            foreach (var salesInvoiceDetailId in salesInvoiceDetailIds)
            {
                var salesInvoiceDetail = RecoveredSaleDetails.SingleOrDefault(s => s.Id == salesInvoiceDetailId);
                RecoveredSaleDetails.Remove(salesInvoiceDetail);
            }
        }

        /// <summary>
        /// Replaces total, date, paid value and payment account in one step. The account id is
        /// taken from the account object, so passing null clears both.
        /// </summary>
        public void Modify(decimal total, DateTime date, decimal paidValue,
                           IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? paymentAccount)
        {
            Total = total;
            Date = date;
            PaidValue = paidValue;
            PaymentAccount = paymentAccount;
            PaymentAccountId = paymentAccount?.Id;
        }

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;
    }
}
