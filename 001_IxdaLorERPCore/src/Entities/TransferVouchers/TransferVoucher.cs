/*
 * Models a transfer voucher between a target account and a payment account, with optional wallets,
 * a department and a list of item lines, each with a quantity and a unit cost. The constructor
 * starts every voucher as a cash transfer. SetInterBranchMetadata later sets the kind and the
 * target branch, and IsInterBranch compares that branch with the voucher's own DepartmentId.
 * Department, wallets and cancellation are set through separate methods after construction.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.TransferVouchers
{
    public class TransferVoucher : AggregateRoot
    {
        public ICollection<TransferVoucherItem> Items { get; private set; } = new HashSet<TransferVoucherItem>();

        private TransferVoucher() { }
        /// <summary>
        /// Only the navigation objects are set for the accounts and the user; TargetAccountId,
        /// PaymentAccountId and UserId keep their defaults here, and DepartmentId stays null until
        /// SetDepartmentId is called.
        /// </summary>
        public TransferVoucher(int number, VoucherType type, DateTime date, decimal value, decimal paid, string note, decimal balance, Account targetAccount, Account paymentAccount, User user)
        {
            Number = number;
            Type = type;
            Date = date;
            Value = value;
            Paid = paid;
            Note = note;
            Balance = balance;
            TargetAccount = targetAccount;
            PaymentAccount = paymentAccount;
            User = user;
            // SetInterBranchMetadata is the only member that changes Kind after this default.
            Kind = TransferKind.Cash;
        }
        public Guid Id { get; private set; }
        public int Number { get; private set; }
        public VoucherType Type { get; private set; }
        public DateTime Date { get; private set; }
        /// <summary>
        /// is using in shrinking process for get vouchers with duplication for archive
        /// </summary>
        public DateTime? CreatedAt { get; private set; }
        public decimal Value { get; private set; }
        public decimal Paid { get; private set; }
        public decimal Balance { get; private set; }
        public string Note { get; private set; }
        public Guid TargetAccountId { get; private set; }
        public Account TargetAccount { get; private set; }
        public Guid PaymentAccountId { get; private set; }
        public Account PaymentAccount { get; private set; }
        public Guid? TargetWalletId { get; private set; }
        public Wallet? TargetWallet { get; private set; }
        public Guid? PaymentWalletId { get; private set; }
        public Wallet? PaymentWallet { get; private set; }
        public Guid UserId { get; private set; }
        public User User { get; private set; }
        public bool IsCancel { get; private set; }

        public Guid? DepartmentId { get; private set; }
        public virtual Department? Department { get; private set; }

        /// <summary>
        /// Cost-movement classification. Default <see cref="TransferKind.Cash"/> for
        /// historical rows and for plain treasury-internal transfers.
        /// </summary>
        public TransferKind Kind { get; private set; }

        /// <summary>
        /// Target branch for inter-branch transfers. <c>null</c> for cash transfers
        /// and for internal sales (the latter views the same Stock-row as a SalesInvoice).
        /// </summary>
        public Guid? TargetDepartmentId { get; private set; }
        public virtual Department? TargetDepartment { get; private set; }

        /// <summary>True when the transfer crosses branches in a multi-branch deployment.</summary>
        public bool IsInterBranch => TargetDepartmentId.HasValue
                                     && TargetDepartmentId.Value != DepartmentId;

        /// <summary>
        /// Changing DepartmentId also changes IsInterBranch: with target branch A, a voucher in
        /// department A gives false and one in department B gives true; a null DepartmentId with a
        /// target set gives true, because the lifted comparison treats null as unequal.
        /// </summary>
        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        public void SetWallets(Guid? targetWalletId, Guid? paymentWalletId)
        {
            TargetWalletId = targetWalletId;
            PaymentWalletId = paymentWalletId;
        }

        /// <summary>
        /// Kind and target branch are stored together exactly as passed; a null target makes
        /// IsInterBranch false whatever the kind is.
        /// </summary>
        public void SetInterBranchMetadata(TransferKind kind, Guid? targetDepartmentId)
        {
            Kind = kind;
            TargetDepartmentId = targetDepartmentId;
        }

        /// <summary>
        /// Sets or clears the cancel flag and changes nothing else on the voucher.
        /// </summary>
        public void Modify(bool isCancel)
        {
            IsCancel = isCancel;
        }
    }

    /// <summary>
    /// One item line of a transfer: a measure unit, a quantity, a unit cost and an optional expiry
    /// date.
    /// </summary>
    public class TransferVoucherItem
    {
        private TransferVoucherItem() { }

        /// <summary>
        /// Only the ItemMeasureUnit navigation is set; its id and the link to the parent voucher
        /// are left unset by this constructor.
        /// </summary>
        public TransferVoucherItem(
            ItemMeasureUnit itemMeasureUnit,
            decimal quantity,
            decimal unitCost,
            DateTime? expiryDate = null)
        {
            ItemMeasureUnit = itemMeasureUnit;
            Quantity = quantity;
            UnitCost = unitCost;
            ExpiryDate = expiryDate;
        }
        public Guid Id { get; private set; }
        public Guid TransferVoucherId { get; private set; }
        public TransferVoucher TransferVoucher { get; private set; }
        public Guid ItemMeasureUnitId { get; private set; }
        public ItemMeasureUnit ItemMeasureUnit { get; private set; }
        public decimal Quantity { get; private set; }
        public decimal UnitCost { get; private set; }
        /// <summary>
        /// TotalCost is computed on each read and not stored here, so quantity 4 at unit cost 2.50
        /// gives 10.00.
        /// </summary>
        public decimal TotalCost => Quantity * UnitCost;
        public DateTime? ExpiryDate { get; private set; }
    }
}
