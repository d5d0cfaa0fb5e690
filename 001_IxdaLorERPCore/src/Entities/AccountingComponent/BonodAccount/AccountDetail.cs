/*
 * One ledger line on an account, with debit, credit and running balance in the base currency, plus
 * optional amounts in a foreign currency. Foreign amounts can be set only after AttachWallet has
 * supplied a wallet that is not the account's base-currency wallet. Year is always derived from
 * the operation date when one is given, or from the current local date otherwise. Modify rewrites
 * the main posting fields.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount
{
    public class AccountDetail
    {
        private AccountDetail() { }

        /// <summary>
        /// The constructor does not assign Date, so it keeps its default value until Modify sets
        /// it.
        /// </summary>
        public AccountDetail(int number, decimal debtor, decimal creditor, string note, OperationType operationType, int operationNumber, decimal balance, Account account, User user, Guid departmentId, DateTime? operationDate = null)
        {
            DepartmentId = departmentId;
            Number = number;
            Debtor = debtor;
            Creditor = creditor;
            Note = note;
            OperationType = operationType;
            OperationNumber = operationNumber;
            Balance = balance;
            Account = account;
            User = user;
            OperationDate = operationDate;
            // With no operation date, Year is the current local year. For example, an operation
            // date of 15 March 2023 gives a Year of 2023.
            Year = (operationDate ?? DateTime.Now).Year;
        }

        public int Number { get; private set; }
        public int Year { get; private set; }
        public Guid Id { get; private set; }
        public decimal Debtor { get; private set; }
        public decimal Creditor { get; private set; }
        public DateTime Date { get; private set; }
        public DateTime? OperationDate { get; private set; }
        public string Note { get; private set; }
        public OperationType OperationType { get; private set; }
        public int? OperationNumber { get; private set; }
        public decimal Balance { get; private set; }

        public Guid AccountId { get; private set; }
        public Account Account { get; private set; }

        public Guid? WalletId { get; private set; }
        public Wallet? Wallet { get; private set; }

        public decimal? ForeignDebtor { get; private set; }
        public decimal? ForeignCreditor { get; private set; }
        public decimal? ExchangeRate { get; private set; }
        public decimal? ForeignBalance { get; private set; }

        public Guid? UserId { get; private set; }
        public User User { get; private set; }

        /// <summary>Operational-unit dimension captured at posting time.</summary>
        public Guid? DepartmentId { get; private set; }
        public Domains.Departments.Department Department { get; private set; }

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        /// <summary>
        /// This sets only the id and leaves Wallet null. SetForeignAmounts therefore still throws
        /// after this call; use AttachWallet instead.
        /// </summary>
        public void SetWalletId(Guid walletId) => WalletId = walletId;

        public void AttachWallet(Wallet wallet)
        {
            Wallet = wallet ?? throw new ArgumentNullException(nameof(wallet));
            WalletId = wallet.Id;
        }

        /// <summary>
        /// There are two checks. First, a Wallet object must be attached. Second, the base-currency
        /// check applies only when both Account and its BaseCurrencyId are set, and it is skipped
        /// otherwise. The four values are stored exactly as given and are not cross-checked.
        /// </summary>
        public void SetForeignAmounts(decimal foreignDebtor, decimal foreignCreditor, decimal exchangeRate, decimal foreignBalance)
        {
            if (Wallet is null)
                throw new InvalidOperationException("Foreign amounts require the wallet attached via AttachWallet, not a bare WalletId.");

            if (Account?.BaseCurrencyId is { } baseCurrencyId && Wallet.CurrencyId == baseCurrencyId)
                throw new InvalidOperationException("Foreign amounts must never be recorded on the base-currency (denar) wallet.");

            ForeignDebtor = foreignDebtor;
            ForeignCreditor = foreignCreditor;
            ExchangeRate = exchangeRate;
            ForeignBalance = foreignBalance;
        }

        /// <summary>
        /// Year is kept in step with the new date.
        /// </summary>
        public void SetOperationDate(DateTime operationDate)
        {
            OperationDate = operationDate;
            Year = operationDate.Year;
        }

        /// <summary>
        /// When operationDate is null, OperationDate and Year keep their previous values. The
        /// wallet, the foreign amounts and the department are not touched.
        /// </summary>
        public void Modify(decimal debtor, decimal creditor, DateTime date, string note, OperationType operationType, int operationNumber, decimal balance, Account account, User user, DateTime? operationDate = null)
        {
            Debtor = debtor;
            Creditor = creditor;
            Date = date;
            Note = note;
            OperationType = operationType;
            OperationNumber = operationNumber;
            Balance = balance;
            Account = account;
            User = user;
            if (operationDate is not null)
            {
                OperationDate = operationDate;
                Year = operationDate.Value.Year;
            }
        }

        /// <summary>
        /// This changes only the running balance, for example when later lines are recalculated.
        /// </summary>
        public void Modify(decimal balance)
        {
            Balance = balance;
        }
    }
}
