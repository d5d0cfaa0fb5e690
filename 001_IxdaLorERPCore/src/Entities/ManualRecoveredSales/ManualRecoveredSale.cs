using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.ManualRecoveredSales
{
    /// <summary>
    /// A sale return entered by hand, with its own lines and optional payment. Ids, CreatedAt and
    /// the department are not set by the constructor.
    /// </summary>
    public class ManualRecoveredSale : AggregateRoot
    {
        private ManualRecoveredSale() { } // EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualRecoveredSale"/> class.
        /// </summary>
        public ManualRecoveredSale(
            Account targetAccount,
            Inventory inventory,
            User user,
            int number,
            decimal total,
            DateTime date,
            decimal paidValue,
            Account? paymentAccount,
            ICollection<ManualRecoveredSaleDetail> details)
        {
            // Only navigations are assigned here; TargetAccountId, InventoryId, UserId and
            // PaymentAccountId come from the persistence layer.
            TargetAccount = targetAccount;
            Inventory = inventory;
            User = user;
            Number = number;
            // Total is stored as given and is not computed from Details.
            Total = total;
            Date = date;
            // PaidValue is not compared with Total. For example, Total 1000 with PaidValue 400
            // leaves 600 on the customer account.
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

        /// <summary>Gets the target account ID (customer account).</summary>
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
        public ICollection<ManualRecoveredSaleDetail> Details { get; private set; } = new HashSet<ManualRecoveredSaleDetail>();

        /// <summary>
        /// Only the ID is stored, and null clears it.
        /// </summary>
        public void SetWallet(Guid? paymentWalletId)
        {
            PaymentWalletId = paymentWalletId;
        }

        /// <summary>
        /// Modifies the manual recovered sale details.
        /// </summary>
        public void Modify(decimal total, DateTime date, decimal paidValue, Account? paymentAccount)
        {
            // Neither the lines nor the target account, inventory or user change here.
            Total = total;
            Date = date;
            PaidValue = paidValue;
            PaymentAccount = paymentAccount;
            // Both the navigation and the ID are set so they stay in step, and a null account
            // clears both.
            PaymentAccountId = paymentAccount?.Id;
        }

        public void SetDepartmentId(Guid departmentId)
        {
            DepartmentId = departmentId;
        }
    }
}
