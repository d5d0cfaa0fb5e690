/*
 * An account that sits under a node of the chart of accounts and keeps one balance wallet per
 * currency. The Denar wallet is the wallet whose currency matches BaseCurrencyId. The constructor
 * and the modify methods check the name, and they stamp creation or update audit fields from local
 * time. GetOrCreateDenarWallet and AddWallet look up by currency before creating a wallet, so the
 * private list holds at most one wallet per currency. The many collections hold the vouchers,
 * invoices and other records that point at this account in different roles.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.TransferVouchers;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;

namespace IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount
{
    public class Account : AggregateRoot
    {
        public ICollection<AccountDetail> AccountDetails { get; private set; } = new HashSet<AccountDetail>();

        public ICollection<Voucher> TargetAccountVouchers { get; private set; } = new HashSet<Voucher>();

        public ICollection<Voucher> PaymentAccountVouchers { get; private set; } = new HashSet<Voucher>();

        public ICollection<PaymentMethod> PaymentMethods { get; private set; } = new HashSet<PaymentMethod>();


        public ICollection<PurchaseInvoice> TargetAccountPurchases { get; private set; } = new HashSet<PurchaseInvoice>();

        public ICollection<PurchaseInvoice> PaymentAccountPurchases { get; private set; } = new HashSet<PurchaseInvoice>();

        public ICollection<SalesInvoice> TargetAccountSales { get; private set; } = new HashSet<SalesInvoice>();

        public ICollection<SalesInvoice> PaymentAccountSales { get; private set; } = new HashSet<SalesInvoice>();

        public ICollection<RecoveredSale> PaymentAccountRecoveredSales { get; private set; } = new HashSet<RecoveredSale>();

        public ICollection<SalesInvoice> MarketerAccountSales { get; private set; } = new HashSet<SalesInvoice>();

        public ICollection<CustomerCommission> CustomerCommissions { get; private set; } = new HashSet<CustomerCommission>();


        public ICollection<SessionDetail> SessionDetails { get; private set; } = new HashSet<SessionDetail>();

        public ICollection<ClaimsMenuDetail> ClaimsMenuDetails { get; private set; } = new HashSet<ClaimsMenuDetail>();


        public ICollection<TransferVoucher> TargetAccountTransferVouchers { get; private set; } = new HashSet<TransferVoucher>();

        public ICollection<TransferVoucher> PaymentAccountTransferVouchers { get; private set; } = new HashSet<TransferVoucher>();

        /// <summary>
        /// Only GetOrCreateDenarWallet and AddWallet add to this list, and both search by
        /// CurrencyId first, so a currency never appears twice.
        /// </summary>
        private readonly List<Wallet> _wallets = new();

        private Account() { }

        /// <summary>
        /// The name and number must not be blank. RegisterDate keeps only the local date part,
        /// while CreatedAt keeps the full local time.
        /// </summary>
        public Account(string name, string number, AccountType type, bool isActive, AccountsTree accountsTree, Guid createdBy = default, Currency? baseCurrency = null)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Account name is required.", nameof(name));
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentException("Account number is required.", nameof(number));

            Id = Guid.NewGuid();
            Name = name;
            Number = number;
            Type = type;
            IsActive = isActive;
            RegisterDate = DateTime.Now.Date;
            AccountsTree = accountsTree;
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;

            // This runs after Id is assigned because the Wallet constructor copies account.Id into
            // its own AccountId. Running it earlier would store an empty account id on the wallet.
            if (baseCurrency is not null)
                GetOrCreateDenarWallet(baseCurrency, createdBy);
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Number { get; private set; }
        public AccountType Type { get; private set; }
        public DateTime RegisterDate { get; private set; }
        public bool IsActive { get; private set; }
        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public Guid AccountsTreeId { get; private set; }
        public AccountsTree AccountsTree { get; private set; }

        public Treasuries.Treasury Treasury { get; private set; }

        public Supplier Supplier { get; private set; }

        public Customers.Customer Customer { get; private set; }

        public Expenses.Expense Expenses { get; private set; }

        public byte[]? RowVersion { get; private set; }

        public Guid? DepartmentId { get; private set; }
        public Domains.Departments.Department Department { get; private set; }

        /// <summary>
        /// This sets only the foreign key. The Department navigation is left as it is.
        /// </summary>
        public void SetDepartmentId(Guid? departmentId) => DepartmentId = departmentId;

        public Guid? PartnerDepartmentId { get; private set; }
        public Domains.Departments.Department PartnerDepartment { get; private set; }

        public void SetPartnerDepartmentId(Guid? partnerDepartmentId) => PartnerDepartmentId = partnerDepartmentId;

        public Guid? BaseCurrencyId { get; private set; }

        public IReadOnlyCollection<Wallet> Wallets => _wallets;

        /// <summary>
        /// This returns null until a base currency is set, or when no wallet exists for that
        /// currency.
        /// </summary>
        public Wallet? DenarWallet => _wallets.FirstOrDefault(w => w.CurrencyId == BaseCurrencyId);

        /// <summary>
        /// BaseCurrencyId is overwritten before the lookup. Calling this with a different currency
        /// therefore moves the base to that currency and returns its wallet, creating one if
        /// needed. The previous base wallet stays in the list. A new wallet starts with a zero
        /// balance.
        /// </summary>
        public Wallet GetOrCreateDenarWallet(Currency baseCurrency, Guid createdBy = default)
        {
            if (baseCurrency is null)
                throw new ArgumentNullException(nameof(baseCurrency));

            BaseCurrencyId = baseCurrency.Id;

            var existing = _wallets.FirstOrDefault(w => w.CurrencyId == baseCurrency.Id);
            if (existing is not null)
                return existing;

            var denarWallet = new Wallet(this, baseCurrency, 0m, createdBy);
            _wallets.Add(denarWallet);
            return denarWallet;
        }

        /// <summary>
        /// This works like GetOrCreateDenarWallet but leaves BaseCurrencyId unchanged. Passing the
        /// base currency returns the existing Denar wallet.
        /// </summary>
        public Wallet AddWallet(Currency currency, Guid createdBy = default)
        {
            if (currency is null)
                throw new ArgumentNullException(nameof(currency));

            var existing = _wallets.FirstOrDefault(w => w.CurrencyId == currency.Id);
            if (existing is not null)
                return existing;

            var wallet = new Wallet(this, currency, 0m, createdBy);
            _wallets.Add(wallet);
            return wallet;
        }

        /// <summary>
        /// This overload leaves IsActive as it was. The other overload also sets IsActive.
        /// </summary>
        public void Modify(string name, Guid updatedBy = default)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Account name is required.", nameof(name));

            Name = name;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        public void Modify(string name, bool isActive, Guid updatedBy = default)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Account name is required.", nameof(name));

            Name = name;
            IsActive = isActive;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }

        /// <summary>
        /// An account that is already inactive returns early, so its UpdatedBy and UpdatedAt are
        /// not changed.
        /// </summary>
        public void Disable(Guid updatedBy = default)
        {
            if (!IsActive) return;
            IsActive = false;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
