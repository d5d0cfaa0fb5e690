/*
 * A per-currency balance held by an account, with creation and update audit fields. Accounts
 * create wallets through their own methods, and ledger lines link to a wallet through
 * AttachWallet.
 */
namespace IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount
{
    public class Wallet : AggregateRoot
    {
        public ICollection<AccountDetail> AccountDetails { get; private set; } = new HashSet<AccountDetail>();

        private Wallet() { }

        /// <summary>
        /// AccountId and CurrencyId are copied from the objects passed in. The account must
        /// therefore already have its Id assigned, or the wallet records an empty id.
        /// </summary>
        public Wallet(Account account, Currency currency, decimal balance = 0, Guid createdBy = default)
        {
            if (account is null)
                throw new ArgumentNullException(nameof(account));
            if (currency is null)
                throw new ArgumentNullException(nameof(currency));

            Id = Guid.NewGuid();
            Account = account;
            Currency = currency;
            AccountId = account.Id;
            CurrencyId = currency.Id;
            Balance = balance;
            CreatedBy = createdBy;
            CreatedAt = DateTime.Now;
        }

        public Guid Id { get; private set; }
        public Guid AccountId { get; private set; }
        public Account Account { get; private set; }

        public Guid CurrencyId { get; private set; }
        public Currency Currency { get; private set; }

        public decimal Balance { get; private set; }

        public Guid CreatedBy { get; private set; }
        public DateTime CreatedAt { get; private set; }

        public Guid? UpdatedBy { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>
        /// This overwrites the balance with the given value. It applies no arithmetic or sign
        /// check, and it stamps the update time.
        /// </summary>
        public void SetBalance(decimal balance, Guid updatedBy = default)
        {
            Balance = balance;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.Now;
        }
    }
}
