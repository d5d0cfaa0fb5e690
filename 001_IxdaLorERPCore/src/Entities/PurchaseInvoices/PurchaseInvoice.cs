/*
 * Models a purchase invoice: its accounts, optional wallets, currency, user, inventory, amounts,
 * exchange rates, dates and status, plus its detail lines, expenses and recovered purchases. Two
 * constructors and many Modify overloads each overwrite a fixed set of fields, and none of them
 * validates input or checks the current state. Some overloads force Status to a fixed value:
 * shipping data sets Shipped, an exit date sets PortProcedure, and the receiving overload sets
 * Received with Actual classification. Collections passed in replace the existing ones by
 * reference rather than being merged.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Entities.PurchaseInvoices;

public class PurchaseInvoice : AggregateRoot
{
    public Guid Id { get; private set; }
    public Account TargetAccount { get; private set; } = default!;
    public Guid TargetAccountId { get; private set; }
    public Account PaymentAccount { get; private set; } = default!;
    public Guid PaymentAccountId { get; private set; }
    /// <summary>
    /// Wallet ids are optional and are set only through SetWallets, never by the constructors or
    /// Modify overloads.
    /// </summary>
    public Guid? TargetWalletId { get; private set; }
    public Wallet? TargetWallet { get; private set; }
    public Guid? PaymentWalletId { get; private set; }
    public Wallet? PaymentWallet { get; private set; }
    public Currency Currency { get; private set; } = default!;
    public Guid CurrencyId { get; private set; }
    public User User { get; private set; } = default!;
    public Guid UserId { get; private set; }
    public Inventory Inventory { get; private set; } = default!;
    public Guid InventoryId { get; private set; }
    public int Number { get; private set; }
    public int PolicyNumber { get; private set; }
    public decimal Totel { get; private set; }
    public decimal TotelLiby { get; private set; }
    /// <summary>
    /// NewExchangeRate and ExchangeRate are stored side by side. The receiving overload updates
    /// NewExchangeRate but leaves ExchangeRate as it was.
    /// </summary>
    public decimal NewExchangeRate { get; private set; }
    public decimal PaidValue { get; private set; }
    public decimal TotelReduction { get; private set; }
    public decimal TotelExpenses { get; private set; }
    public decimal ExchangeRate { get; private set; }
    /// <summary>
    /// These initializers run for every constructor, including the private one, so each instance
    /// starts with the year and month of its creation. No method here changes them afterwards.
    /// </summary>
    public ushort Year { get; private set; } = ((ushort)DateTime.Now.Year);
    public byte Month { get; private set; } = ((byte)DateTime.Now.Month);
    public DateTime SupplierInvoiceDate { get; private set; }
    public DateTime ExpectedArravalDate { get; private set; }
    public DateTime ExpectedExitDate { get; private set; }
    public DateTime Date { get; private set; }
    /// <summary>
    /// CreatedAt is nullable and is never assigned by any constructor or method in this class, so
    /// it stays null unless set elsewhere.
    /// </summary>
    public DateTime? CreatedAt { get; private set; }
    /// <summary>
    /// IsCertified defaults to true. The second constructor has no isCertified parameter and leaves
    /// it at this value.
    /// </summary>
    public bool IsCertified { get; private set; } = true;
    public InvoiceStatus Status { get; private set; }
    public PaymentType Type { get; private set; }
    public InvoiceClassification Classification { get; private set; }
    public string SupplierInvoiceNumber { get; private set; } = default!;
    public string ImagePath { get; private set; } = default!;
    public string Note { get; private set; } = default!;
    /// <summary>
    /// Only the integer-amount Modify overload can change this flag.
    /// </summary>
    public bool IsDeleted { get; private set; }
    /// <summary>
    /// PurchaseInvoicedetails, PurchaseExpenses and RecoveredPurchases start as empty sets. No
    /// method here replaces RecoveredPurchases.
    /// </summary>
    public ICollection<PurchaseInvoicedetail> PurchaseInvoicedetails { get; private set; }
    = new HashSet<PurchaseInvoicedetail>();
    public ICollection<PurchaseExpense> PurchaseExpenses { get; private set; }
    = new HashSet<PurchaseExpense>();
    public ICollection<RecoveredPurchase> RecoveredPurchases { get; private set; }
     = new HashSet<RecoveredPurchase>();

    public Guid? DepartmentId { get; private set; }
    public IxdaLor.ERP.Core.Domains.Departments.Department? Department { get; private set; }

    private PurchaseInvoice() { }
    /// <summary>
    /// The full constructor copies every argument, including both collections, which become the
    /// invoice's own collections. Expected dates, policy number, CreatedAt, wallets and department
    /// stay at their defaults.
    /// </summary>
    public PurchaseInvoice(Account targetAccount, Account paymentAccount, Currency currency, User user,
                            Inventory inventory, int number,
                            decimal totel, decimal totelLiby, decimal newExchangeRate, decimal totelReduction,
                            DateTime date, DateTime supplierInvoiceDate, InvoiceStatus invoiceStatus,
                            PaymentType type, InvoiceClassification classification, string supplierInvoiceNumber,
                            string imagePath, string note, decimal paidValue, decimal exchangeRate,
                            decimal totelExpenses, ICollection<PurchaseInvoicedetail> purchaseInvoicedetails, ICollection<PurchaseExpense> purchaseExpenses, bool isCertified = true)
    {
        this.TargetAccount = targetAccount;
        this.PaymentAccount = paymentAccount;
        this.Currency = currency;
        this.User = user;
        this.Inventory = inventory;
        this.Number = number;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.TotelReduction = totelReduction;
        this.Date = date;
        this.SupplierInvoiceDate = supplierInvoiceDate;
        this.Status = invoiceStatus;
        this.Type = type;
        this.Classification = classification;
        this.SupplierInvoiceNumber = supplierInvoiceNumber;
        this.ImagePath = imagePath;
        this.Note = note;
        this.PaidValue = paidValue;
        this.ExchangeRate = exchangeRate;
        this.TotelExpenses = totelExpenses;
        this.PurchaseInvoicedetails = purchaseInvoicedetails;
        this.PurchaseExpenses = purchaseExpenses;
        this.IsCertified = isCertified;
    }
    /// <summary>
    /// This variant takes no detail lines, so PurchaseInvoicedetails keeps the empty set from its
    /// initializer and IsCertified stays true. The List argument itself is stored as the expenses
    /// collection.
    /// </summary>
    public PurchaseInvoice(Account targetAccount, Account paymentAccount, Currency currency, User user,
                            Inventory inventory, int number,
                            decimal totel, decimal totelLiby, decimal newExchangeRate, decimal totelReduction,
                            DateTime date, DateTime supplierInvoiceDate, InvoiceStatus invoiceStatus,
                            PaymentType type, InvoiceClassification classification, string supplierInvoiceNumber,
                            string imagePath, string note, decimal paidValue, decimal exchangeRate,
                            decimal totelExpenses, List<PurchaseExpense> purchaseExpenses)
    {
        this.TargetAccount = targetAccount;
        this.PaymentAccount = paymentAccount;
        this.Currency = currency;
        this.User = user;
        this.Inventory = inventory;
        this.Number = number;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.TotelReduction = totelReduction;
        this.Date = date;
        this.SupplierInvoiceDate = supplierInvoiceDate;
        this.Status = invoiceStatus;
        this.Type = type;
        this.Classification = classification;
        this.SupplierInvoiceNumber = supplierInvoiceNumber;
        this.ImagePath = imagePath;
        this.Note = note;
        this.PaidValue = paidValue;
        this.ExchangeRate = exchangeRate;
        this.TotelExpenses = totelExpenses;
        this.PurchaseExpenses = purchaseExpenses;
    }
    /// <summary>
    /// The full edit overwrites every field the full constructor sets and replaces both
    /// collections. Wallets, department, expected dates, policy number and the internal-branch link
    /// are left untouched.
    /// </summary>
    public void Modify(Account targetAccount, Account paymentAccount, Currency currency, User user,
                            Inventory inventory, int number,
                            decimal totel, decimal totelLiby, decimal newExchangeRate, decimal totelReduction,
                            DateTime date, DateTime supplierInvoiceDate, InvoiceStatus invoiceStatus,
                            PaymentType type, InvoiceClassification classification, string supplierInvoiceNumber,
                            string imagePath, string note, decimal paidValue, decimal exchangeRate,
                            decimal totelExpenses, ICollection<PurchaseInvoicedetail> purchaseInvoicedetails, ICollection<PurchaseExpense> purchaseExpenses, bool isCertified = true)
    {
        this.TargetAccount = targetAccount;
        this.PaymentAccount = paymentAccount;
        this.Currency = currency;
        this.User = user;
        this.Inventory = inventory;
        this.Number = number;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.TotelReduction = totelReduction;
        this.Date = date;
        this.SupplierInvoiceDate = supplierInvoiceDate;
        this.Status = invoiceStatus;
        this.Type = type;
        this.Classification = classification;
        this.SupplierInvoiceNumber = supplierInvoiceNumber;
        this.ImagePath = imagePath;
        this.Note = note;
        this.PaidValue = paidValue;
        this.ExchangeRate = exchangeRate;
        this.TotelExpenses = totelExpenses;
        this.IsCertified = isCertified;
        this.PurchaseInvoicedetails = purchaseInvoicedetails;
        this.PurchaseExpenses = purchaseExpenses;
    }
    /// <summary>
    /// Same as the full edit, except the existing detail lines are kept.
    /// </summary>
    public void Modify(Account targetAccount, Account paymentAccount, Currency currency, User user,
                         Inventory inventory, int number,
                         decimal totel, decimal totelLiby, decimal newExchangeRate, decimal totelReduction,
                         DateTime date, DateTime supplierInvoiceDate, InvoiceStatus invoiceStatus,
                         PaymentType type, InvoiceClassification classification, string supplierInvoiceNumber,
                         string imagePath, string note, decimal paidValue, decimal exchangeRate,
                         decimal totelExpenses, ICollection<PurchaseExpense> purchaseExpenses, bool isCertified = true)
    {
        this.TargetAccount = targetAccount;
        this.PaymentAccount = paymentAccount;
        this.Currency = currency;
        this.User = user;
        this.Inventory = inventory;
        this.Number = number;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.TotelReduction = totelReduction;
        this.Date = date;
        this.SupplierInvoiceDate = supplierInvoiceDate;
        this.Status = invoiceStatus;
        this.Type = type;
        this.Classification = classification;
        this.SupplierInvoiceNumber = supplierInvoiceNumber;
        this.ImagePath = imagePath;
        this.Note = note;
        this.PaidValue = paidValue;
        this.ExchangeRate = exchangeRate;
        this.TotelExpenses = totelExpenses;
        this.IsCertified = isCertified;
        this.PurchaseExpenses = purchaseExpenses;
    }
    /// <summary>
    /// This edit keeps both the inventory and the detail lines; only the expenses collection is
    /// replaced.
    /// </summary>
    public void Modify(Account targetAccount, Account paymentAccount, Currency currency, User user, int number,
                       decimal totel, decimal totelLiby, decimal newExchangeRate, decimal totelReduction,
                       DateTime date, DateTime supplierInvoiceDate, InvoiceStatus invoiceStatus,
                       PaymentType type, InvoiceClassification classification, string supplierInvoiceNumber,
                       string imagePath, string note, decimal paidValue, decimal exchangeRate,
                       decimal totelExpenses, ICollection<PurchaseExpense> purchaseExpenses, bool isCertified = true)
    {
        this.TargetAccount = targetAccount;
        this.PaymentAccount = paymentAccount;
        this.Currency = currency;
        this.User = user;
        this.Number = number;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.TotelReduction = totelReduction;
        this.Date = date;
        this.SupplierInvoiceDate = supplierInvoiceDate;
        this.Status = invoiceStatus;
        this.Type = type;
        this.Classification = classification;
        this.SupplierInvoiceNumber = supplierInvoiceNumber;
        this.ImagePath = imagePath;
        this.Note = note;
        this.PaidValue = paidValue;
        this.ExchangeRate = exchangeRate;
        this.TotelExpenses = totelExpenses;
        this.IsCertified = isCertified;
        this.PurchaseExpenses = purchaseExpenses;
    }
    /// <summary>
    /// Records shipment data and sets Status to Shipped, whatever the previous status was.
    /// </summary>
    public void Modify(DateTime expectedArravalDate, int policyNumber)
    {
        this.ExpectedArravalDate = expectedArravalDate;
        this.PolicyNumber = policyNumber;
        this.Status = InvoiceStatus.Shipped;
    }
    /// <summary>
    /// Records the expected exit date and sets Status to PortProcedure. PolicyNumber and
    /// ExpectedArravalDate are kept.
    /// </summary>
    public void Modify(DateTime expectedExitDate)
    {
        this.ExpectedExitDate = expectedExitDate;
        this.Status = InvoiceStatus.PortProcedure;
    }
    /// <summary>
    /// Changes certification only; status, amounts and collections are not touched.
    /// </summary>
    public void Modify(bool isCertified)
    {
        this.IsCertified = isCertified;
    }
    /// <summary>
    /// This is the receiving step. It replaces the lines and expenses, updates payment, totals,
    /// inventory and payment account, and forces Status to Received and Classification to Actual
    /// regardless of earlier values. TargetAccount, Currency, Number and all dates are kept.
    /// </summary>
    public void Modify(ICollection<PurchaseInvoicedetail> purchaseInvoicedetails,
                       ICollection<PurchaseExpense> purchaseExpenses,
                       decimal paidValue, decimal totelExpenses, PaymentType type, decimal totel, decimal totelLiby, decimal newExchangeRate,
                        Inventory inventory, Account paymentAccount, bool isCertified)
    {
        this.PurchaseInvoicedetails = purchaseInvoicedetails;
        this.PurchaseExpenses = purchaseExpenses;
        this.Status = InvoiceStatus.Received;
        this.Classification = InvoiceClassification.Actual;
        this.PaidValue = paidValue;
        this.TotelExpenses = totelExpenses;
        this.Type = type;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.Inventory = inventory;
        this.PaymentAccount = paymentAccount;
        this.IsCertified = isCertified;
    }
    /// <summary>
    /// Here totel, totelLiby, totelReduction, paidValue and totelExpenses are ints, widened
    /// implicitly to decimal (for example 12 becomes 12m), so fractional amounts cannot pass
    /// through this overload. It is also the only method that sets IsDeleted, and it leaves
    /// inventory, lines and expenses as they are.
    /// </summary>
    public void Modify(Account targetAccount, Account paymentAccount, Currency currency, User user, int number,
                       int totel, int totelLiby, decimal newExchangeRate, int totelReduction,
                       DateTime date, DateTime supplierInvoiceDate, InvoiceStatus invoiceStatus,
                       PaymentType type, InvoiceClassification classification, string supplierInvoiceNumber,
                       string imagePath, string note, int paidValue, decimal exchangeRate,
                       int totelExpenses, bool isCertified, bool isDeleted)
    {
        this.TargetAccount = targetAccount;
        this.PaymentAccount = paymentAccount;
        this.Currency = currency;
        this.User = user;
        this.Number = number;
        this.Totel = totel;
        this.TotelLiby = totelLiby;
        this.NewExchangeRate = newExchangeRate;
        this.TotelReduction = totelReduction;
        this.Date = date;
        this.SupplierInvoiceDate = supplierInvoiceDate;
        this.Status = invoiceStatus;
        this.Type = type;
        this.Classification = classification;
        this.SupplierInvoiceNumber = supplierInvoiceNumber;
        this.ImagePath = imagePath;
        this.Note = note;
        this.PaidValue = paidValue;
        this.ExchangeRate = exchangeRate;
        this.TotelExpenses = totelExpenses;
        this.IsCertified = isCertified;
        this.IsDeleted = isDeleted;
    }

    /// <summary>
    /// The department is optional, and nothing here clears it once it is set.
    /// </summary>
    public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;

    /// <summary>
    /// Both ids are assigned together, so passing null for one of them clears it.
    /// </summary>
    public void SetWallets(Guid? targetWalletId, Guid? paymentWalletId) { TargetWalletId = targetWalletId; PaymentWalletId = paymentWalletId; }

    /// <summary>
    /// This flag is set only through MarkAsInternalBranchInvoice; no method here resets it to
    /// false.
    /// </summary>
    public bool IsInternalBranchInvoice { get; private set; }
    public Guid? LinkedInvoiceId { get; private set; }

    /// <summary>
    /// Flags the invoice as internal and stores the id of its paired invoice. A repeated call
    /// simply replaces the stored link.
    /// </summary>
    public void MarkAsInternalBranchInvoice(Guid linkedInvoiceId)
    {
        IsInternalBranchInvoice = true;
        LinkedInvoiceId = linkedInvoiceId;
    }
}
