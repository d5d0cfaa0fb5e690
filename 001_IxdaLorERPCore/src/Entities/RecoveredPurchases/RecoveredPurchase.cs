/*
 * Header of a purchase return against a purchase invoice. It holds the returned total, the amount
 * paid back, the remaining balance, the payment account and wallet, the branch and the set of
 * returned lines. The constructor and Modify both derive Reminder from the total and the paid
 * value, so those amounts stay consistent only through these two paths. RemoveDetails edits the
 * line set in place, and SetDepartmentId and SetWallet each set one foreign key on its own.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Core.Entities.RecoveredPurchases
{
    public class RecoveredPurchase : AggregateRoot
    {
        /// <summary>
        /// Starts as an empty HashSet. The constructor replaces it with the caller's own collection
        /// object, so later changes to that collection show up here.
        /// </summary>
        public ICollection<RecoveredPurchaseDetail> RecoveredPurchaseDetails { get; private set; } = new HashSet<RecoveredPurchaseDetail>();
        public RecoveredPurchase()
        {
        }
        public RecoveredPurchase(PurchaseInvoice purchaseInvoice,
            User user,
            int number,
            decimal totel,
            DateTime date,
            ICollection<RecoveredPurchaseDetail> recoveredPurchaseDetails,
            decimal paidValue,
            IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? paymentAccount = null)
        {
            PurchaseInvoice = purchaseInvoice;
            User = user;
            Number = number;
            Totel = totel;
            Date = date;
            RecoveredPurchaseDetails = recoveredPurchaseDetails;
            PaidValue = paidValue;
            // Remaining balance: totel 500 and paidValue 200 give 300. Nothing clamps it, so
            // paying more than the total yields a negative value.
            Reminder = totel - paidValue;
            PaymentAccount = paymentAccount;
            // The id follows the account object, so a null account leaves no payment account id.
            PaymentAccountId = paymentAccount?.Id;
        }
        public Guid Id { get; private set; }
        public PurchaseInvoice PurchaseInvoice { get; private set; }
        public Guid PurchaseInvoiceId { get; private set; }
        public User User { get; private set; }
        public Guid UserId { get; private set; }
        public int Number { get; private set; }
        public decimal Totel { get; private set; }
        public DateTime Date { get; private set; }
        public DateTime? CreatedAt { get; private set; }
        public decimal PaidValue { get; private set; }
        public decimal Reminder { get; private set; }

        // ===== الفرع =====
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; }

        // CORE-95: حسابات الدفع
        public Guid? PaymentAccountId { get; private set; }
        public IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? PaymentAccount { get; private set; }
        public Guid? PaymentWalletId { get; private set; }
        public Wallet? PaymentWallet { get; private set; }
        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        public void SetWallet(Guid? paymentWalletId) => PaymentWalletId = paymentWalletId;

        /// <summary>
        /// Recomputes Reminder from the new values, so total and paid value are always replaced
        /// together.
        /// </summary>
        public void Modify(decimal totel, DateTime date, decimal paidValue,
                           IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account? paymentAccount)
        {
            Totel = totel;
            Date = date;
            PaidValue = paidValue;
            Reminder = totel - paidValue; // ✅ مهم
            PaymentAccount = paymentAccount;
            PaymentAccountId = paymentAccount?.Id;
        }

        /// <summary>
        /// Ids that are not found are skipped. SingleOrDefault throws InvalidOperationException if
        /// more than one line has the same id.
        /// </summary>
        public void RemoveDetails(IEnumerable<Guid> detailIds)
        {
            foreach (var detailId in detailIds)
            {
                var detail = RecoveredPurchaseDetails.SingleOrDefault(d => d.Id == detailId);
                if (detail != null)
                    RecoveredPurchaseDetails.Remove(detail);
            }
        }
    }
}
