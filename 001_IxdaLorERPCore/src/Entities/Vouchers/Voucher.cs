/*
 * Models a financial voucher that moves value between a target account and a payment account. It
 * carries paid, discount and balance amounts, an optional bank and cheque number, an image path,
 * currency details and wallets. Its state changes through flag methods: Modify(bool) cancels or
 * restores it, ChangeReservation toggles reservation, and Release marks it released with a date.
 * The larger Modify overload rewrites the amounts, accounts and descriptive fields in one call.
 */
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;

namespace IxdaLor.ERP.Core.Entities.Vouchers
{
    public class Voucher : AggregateRoot
    {
        private Voucher() { }
        /// <summary>
        /// This constructor sets DepartmentId directly, unlike TransferVoucher; it assigns the
        /// account, user and bank navigations but not their id properties, and IsReserved is false
        /// unless passed.
        /// </summary>
        public Voucher(int number, VoucherType type, DateTime date, decimal value, decimal paid, decimal discount, string note, decimal balance, string imagePath, string checkNumber, Account targetAccount, Account paymentAccount, User user, Bank bank, OperationType operationType, string oprationRefrence, Guid departmentId, bool isReserved = false)
        {
            DepartmentId = departmentId;
            Number = number;
            Type = type;
            Date = date;
            Value = value;
            Paid = paid;
            Discount = discount;
            Note = note;
            Balance = balance;
            ImagePath = imagePath;
            CheckNumber = checkNumber;
            TargetAccount = targetAccount;
            PaymentAccount = paymentAccount;
            User = user;
            Bank = bank;
            OperationType = operationType;
            OperationRefrence = oprationRefrence;
            IsReserved = isReserved;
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
        public decimal Discount { get; private set; }
        /// <summary>
        /// Balance is the only amount with a public setter, so code outside the class can change it
        /// without going through Modify.
        /// </summary>
        public decimal Balance { get; set; }
        public string Note { get; private set; }
        public string ImagePath { get; private set; }
        public string CheckNumber { get; private set; }
        public string OperationRefrence { get; private set; }
        public OperationType OperationType { get; private set; }
        public Guid TargetAccountId { get; private set; }
        public Account TargetAccount { get; private set; }
        public Guid PaymentAccountId { get; private set; }
        public Account PaymentAccount { get; private set; }
        public Guid? CurrencyId { get; private set; }
        public Currency Currency { get; private set; }
        public decimal? ExchangeRate { get; private set; }
        public decimal? ForeignValue { get; private set; }

        /// <summary>
        /// A null currency clears CurrencyId; the exchange rate and foreign value are stored as
        /// passed and are not computed from Value.
        /// </summary>
        public void SetCurrency(Currency currency, decimal? exchangeRate, decimal? foreignValue)
        {
            CurrencyId = currency?.Id;
            Currency = currency;
            ExchangeRate = exchangeRate;
            ForeignValue = foreignValue;
        }
        /// <summary>
        /// Updates only the rate and the foreign amount and keeps the current currency.
        /// </summary>
        public void SetExchangeAndForeign(decimal? exchangeRate, decimal? foreignValue)
        {
            ExchangeRate = exchangeRate;
            ForeignValue = foreignValue;
        }

        public Guid? PaymentWalletId { get; private set; }
        public Wallet? PaymentWallet { get; private set; }
        public Guid? TargetWalletId { get; private set; }
        public Wallet? TargetWallet { get; private set; }
        public Guid UserId { get; private set; }
        public User User { get; private set; }
        public Guid? BankId { get; private set; }
        public Bank Bank { get; private set; }
        public bool IsCancel { get; private set; }
        public bool IsReserved { get; private set; }

        public bool IsReleased { get; private set; }

        public DateTime? ReleasedDate { get; private set; }
        public Guid? DepartmentId { get; private set; }
        public virtual Department? Department { get; private set; }

        public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

        public void SetWallets(Guid? paymentWalletId, Guid? targetWalletId)
        {
            PaymentWalletId = paymentWalletId;
            TargetWalletId = targetWalletId;
        }

        /// <summary>
        /// Number, ImagePath, the reserve, release and cancel flags, the currency and the wallets
        /// are kept; for the accounts, user and bank only the navigations are replaced, not their
        /// id properties.
        /// </summary>
        public void Modify(decimal value, decimal paid, decimal discount, decimal balance, Account targetAccount, Account paymentAccount, User user, VoucherType type, DateTime date, string note, string checkNumber, Bank bank, OperationType operationType, string oprationRefrence)
        {
            Type = type;
            Date = date;
            Value = value;
            Paid = paid;
            Discount = discount;
            Note = note;
            Balance = balance;
            CheckNumber = checkNumber;
            TargetAccount = targetAccount;
            PaymentAccount = paymentAccount;
            User = user;
            Bank = bank;
            OperationType = operationType;
            OperationRefrence = oprationRefrence;
        }

        /// <summary>
        /// Cancellation is a plain flag: passing false restores the voucher, and amounts and
        /// balance are not touched.
        /// </summary>
        public void Modify(bool isCancel)
        {
            IsCancel = isCancel;
        }

        /// <summary>
        /// IsReleased is set true here and no member resets it; calling Release again only
        /// overwrites ReleasedDate, and IsReserved is left as it was.
        /// </summary>
        public void Release(DateTime releasedDate)
        {
            IsReleased = true;
            ReleasedDate = releasedDate;
        }

        /// <summary>
        /// Reservation can be switched either way any number of times, independently of release and
        /// cancellation.
        /// </summary>
        public void ChangeReservation(bool isReserved)
        {
            IsReserved = isReserved;
        }
    }
}
