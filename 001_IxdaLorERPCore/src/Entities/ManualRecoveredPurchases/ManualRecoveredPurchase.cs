using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases
{
    /// <summary>
    /// A purchase return entered by hand. Each line records the buckets it affects through its
    /// Locations.
    /// </summary>
    public class ManualRecoveredPurchase : AggregateRoot
    {
        private ManualRecoveredPurchase() { } // EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualRecoveredPurchase"/> class.
        /// </summary>
        public ManualRecoveredPurchase(
            Account targetAccount,
            Inventory inventory,
            User user,
            int number,
            decimal total,
            DateTime date,
            decimal paidValue,
            Account? paymentAccount,
            ICollection<ManualRecoveredPurchaseDetail> details)
        {
            // Only navigations are assigned; the foreign key IDs are filled in when the entity is
            // saved.
            TargetAccount = targetAccount;
            Inventory = inventory;
            User = user;
            Number = number;
            // Total is taken as given and not summed from Details.
            Total = total;
            Date = date;
            // The shown code does not relate PaidValue to Total or to whether PaymentAccount is
            // null.
            PaidValue = paidValue;
            PaymentAccount = paymentAccount;
            Details = details;
        }

        // ---------------------------
        // Properties
        // ---------------------------

        /// <summary>Gets the unique identifier.</summary>
        public Guid Id { get; private set; }

        /// <summary>Gets the invoice number.</summary>
        public int Number { get; private set; }

        /// <summary>Gets the total invoice amount.</summary>
        public decimal Total { get; private set; }

        /// <summary>Gets the paid portion of the total.</summary>
        public decimal PaidValue { get; private set; }

        /// <summary>Gets the invoice date.</summary>
        public DateTime Date { get; private set; }

        /// <summary>Gets the creation timestamp.</summary>
        public DateTime? CreatedAt { get; private set; }

        /// <summary>Gets the target account ID (supplier account).</summary>
        public Guid TargetAccountId { get; private set; }
        public Account TargetAccount { get; private set; } = default!;

        /// <summary>Gets the payment account ID.</summary>
        public Guid? PaymentAccountId { get; private set; }
        public Account? PaymentAccount { get; private set; }

        /// <summary>Gets the inventory ID.</summary>
        public Guid InventoryId { get; private set; }
        public Inventory Inventory { get; private set; } = default!;

        /// <summary>Gets the user ID who created the invoice.</summary>
        public Guid UserId { get; private set; }
        public User User { get; private set; } = default!;

        /// <summary>Gets the optional department ID.</summary>
        public Guid? DepartmentId { get; private set; }
        public Department? Department { get; private set; } = default!;

        /// <summary>Gets the payment wallet ID.</summary>
        public Guid? PaymentWalletId { get; private set; }
        public Wallet? PaymentWallet { get; private set; } = default!;

        // Navigation properties
        public ICollection<ManualRecoveredPurchaseDetail> Details { get; private set; } = new HashSet<ManualRecoveredPurchaseDetail>();

        /// <summary>
        /// Stores only the wallet ID; null clears it.
        /// </summary>
        public void SetWallet(Guid? paymentWalletId)
        {
            PaymentWalletId = paymentWalletId;
        }

        /// <summary>
        /// Modifies the manual recovered purchase details.
        /// </summary>
        public void Modify(decimal total, DateTime date, decimal paidValue, Account? paymentAccount)
        {
            // The details, supplier, inventory and user are unchanged by this method.
            Total = total;
            Date = date;
            PaidValue = paidValue;
            PaymentAccount = paymentAccount;
            // The navigation and ID are kept consistent, and null clears both.
            PaymentAccountId = paymentAccount?.Id;
        }

        public void SetDepartmentId(Guid departmentId)
        {
            DepartmentId = departmentId;
        }
    }
}
