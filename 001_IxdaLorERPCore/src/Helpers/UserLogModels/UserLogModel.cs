/*
 * Arabic text labels for the kinds of record named in user-log entries, one constant per record
 * kind. Because these are const, each value is copied into calling assemblies at compile time, so
 * changing a label needs those callers rebuilt to take effect.
 */
namespace IxdaLor.ERP.Core.Helpers.UserLogModels;

public static class UserLogModel
{
    public const string Customer = "زبون";
    public const string Account = "حساب";
    public const string AccountDetail = "حركة حساب";
    /// <summary>
    /// This value ends in a space, which stays part of the string wherever it is compared or joined
    /// with other text.
    /// </summary>
    public const string CustomerCommission = "عمولة ";

    public const string Expense = "مصروف";

    public const string InventoryMovement = "مناقلة";

    public const string ItemCategory = "تصنيف صنف";
    public const string Item = "صنف";
    public const string ItemMeasureUnit = "وحدة قياس صنف";
    public const string ItemDamage = "عملية تلف اصناف";

    public const string Marketer = "مسوق";
    /// <summary>
    /// Markete and Marketer are separate constants with different text, so choose by record kind
    /// and not by the similar names.
    /// </summary>
    public const string Markete = "سوق";

    public const string Country = "بلد";
    public const string City = "مدينة";
    public const string Location = "منطقة";
    public const string Street = "شارع";

    public const string PurchaseInvoice = "فاتورة شراء";
    public const string RecoveredPurchase = "فاتورة مسترد شراء";
    public const string RecoveredSales = "فاتورة مسترد مبيعات";

    public const string SalesInvoice = "فاتورة مبيعات";

    public const string Treasury = "خزينة";

    /// <summary>
    /// Exchange and receive vouchers each have a plain label and a transfer label, so a transfer
    /// voucher is logged under its own text.
    /// </summary>
    public const string ExchangeVoucher = "واصل صرف";
    public const string ExchangeTransferVoucher = "واصل صرف مناقلة";

    public const string ReceiveVoucher = "واصل قبض";
    public const string ReceiveTransferVoucher = "واصل قبض مناقلة";

    public const string AccountTree = "بند محاسبي";
    public const string Bank = "مصرف";
    public const string Currencies = "عُملة";
    public const string Group = "مجموعة";
    public const string Inventory = "مخزن";
    public const string PaymentMethod = "طريقة دفع";
    public const string Supplier = "مورد";
    public const string User = "مستخدم";

    /// <summary>
    /// The label ends with a space after the closing parenthesis, and that space is part of the
    /// value.
    /// </summary>
    public const string StartedPurchaseInvoice = "فاتورة شراء ( بضاعة أول المدة) ";

    public const string itemGroup = "مجموعة أصناف";

    public const string InventoryAdjustment = "عملية تسوية المخزن";

    public const string FastMenu = "قائمة سريعة";

    public const string ClaimsMenus = "مطالبة مورد";

    public const string Claim = "مطالبة";

    public const string Locker = "درج";

    public const string OrigenNumber = "الرقم الاصلي";

    public const string Shortcoming = "النواقص اليومية";

    public const string Department = "فرع";

    public const string Wallet = "محفظة";

    public const string HelpVideo = "فيديو شرح";
    public const string Ship = "سفينة";

    public const string Port = "ميناء";

    public const string CompanyProfile = "هوية تجارية";

    public const string ManualRecoveredSale = "مسترد مبيعات يدوي";

    public const string ManualRecoveredPurchase = "مسترد مشتريات يدوي";
}
