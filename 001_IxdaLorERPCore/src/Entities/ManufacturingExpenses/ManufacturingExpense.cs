using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using System;
using System.Linq;

namespace IxdaLor.ERP.Core.Entities.ManufacturingExpenses
{
    /// <summary>
    /// A cost attached to a manufacturing run, recording how much was paid and from which account.
    /// The run itself is linked afterwards through SetManufacturing.
    /// </summary>
    public class ManufacturingExpense
    {
        /// <summary>
        /// Required for EF Core
        /// </summary>
        private ManufacturingExpense() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingExpense"/> class.
        /// </summary>
        public ManufacturingExpense(
            Expense expense,
            decimal value,
            PaymentType paymentType,
            Account paymentAccount,
            decimal paidValue,
            Account? targetAccount = null)
        {
            // ExpenseId is not set here, only the navigation; contrast with the account IDs, which
            // are copied immediately.
            Expense = expense;
            Value = value;
            PaymentType = paymentType;
            PaymentAccount = paymentAccount;
            // Reading paymentAccount.Id throws NullReferenceException when no payment account is
            // supplied, so one is required.
            PaymentAccountId = paymentAccount.Id;
            // PaidValue is not checked against Value. For example, Value 500 with PaidValue 200
            // leaves 300 unpaid.
            PaidValue = paidValue;

            // Without a target account both TargetAccount and TargetAccountId stay null.
            if (targetAccount != null)
            {
                TargetAccount = targetAccount;
                TargetAccountId = targetAccount.Id;
            }
        }



        /// <summary>Unique identifier.</summary>
        public Guid Id { get; private set; }

        /// <summary>The manufacturing this expense belongs to.</summary>
        public Manufacturing Manufacturing { get; private set; } = default!;

        /// <summary>FK – Manufacturing.</summary>
        public Guid ManufacturingId { get; private set; }

        /// <summary>The expense category this entry refers to.</summary>
        public Expense Expense { get; private set; } = default!;

        /// <summary>FK – Expense.</summary>
        public Guid ExpenseId { get; private set; }

        /// <summary>Total amount of the expense.</summary>
        public decimal Value { get; private set; }

        /// <summary>Whether paid in cash or credit.</summary>
        public PaymentType PaymentType { get; private set; }

        /// <summary>Source account (treasury box or bank account).</summary>
        public Account PaymentAccount { get; private set; } = default!;

        /// <summary>FK – PaymentAccount.</summary>
        public Guid PaymentAccountId { get; private set; }

        /// <summary>Target account (supplier) — null for cash payments.</summary>
        public Account? TargetAccount { get; private set; }

        /// <summary>FK – TargetAccount (nullable).</summary>
        public Guid? TargetAccountId { get; private set; }

        /// <summary>Amount actually moved from PaymentAccount.</summary>
        public decimal PaidValue { get; private set; }

        /// <summary>Optional: the wallet used to fund the transaction.</summary>
        public Guid? PaymentWalletId { get; private set; }
        /// <summary>
        /// Set only through SetWallets, which assigns the ID and not this navigation.
        /// </summary>
        public Wallet? PaymentWallet { get; private set; } = default!;

        /// <summary>Optional: the wallet posted to (for credit transactions with wallet accounts).</summary>
        public Guid? TargetWalletId { get; private set; }
        public Wallet? TargetWallet { get; private set; } = default!;

        /// <summary>
        /// Sets the wallet IDs associated with this expense entry.
        /// </summary>
        /// <param name="paymentWalletId">The wallet ID for the payment account.</param>
        /// <param name="targetWalletId">The wallet ID for the target account.</param>
        public void SetWallets(Guid? paymentWalletId, Guid? targetWalletId)
        {
            // Both IDs are overwritten together; passing null clears a wallet that was set
            // earlier.
            PaymentWalletId = paymentWalletId;
            TargetWalletId = targetWalletId;
        }


        public void SetManufacturing(Manufacturing manufacturing)
        {
            // Copies the run's Id at the moment of the call, so the run should already have its Id
            // assigned before this is invoked.
            Manufacturing = manufacturing;
            ManufacturingId = manufacturing.Id;
        }
    }
}
