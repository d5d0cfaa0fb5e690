namespace IxdaLor.ERP.Web.Contracts.Operations;

/// <summary>
/// التاريخ 2026-06-13: فاتورة مشتريات بالكامل — نماذج.
/// يطابق حقول FilterPurchaseInvoicesResponseDto + PurchaseInvoicedetailDto لتعبئة المودال والحفظ.
/// </summary>

/// <summary>التاريخ 2026-06-13: بند فاتورة (نموذج كتابة).</summary>
// التاريخ: 12/06/2026 — حقول الدفعة والصلاحية.
public sealed class PurchaseInvoiceLineForm
{
    public Guid ItemId { get; set; }
    public string? ItemName { get; set; }
    public Guid MeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal LibyPrice { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public decimal TotelReduction { get; set; }
    public decimal PiceSalePrice { get; set; }
    public decimal BoxSalePrice { get; set; }
}

/// <summary>التاريخ 2026-06-13: تكلفة إضافية (نموذج كتابة).</summary>
public sealed class PurchaseExpenseForm
{
    /// <summary>
    /// Expense starts as an empty reference with a Guid.Empty key until one is chosen.
    /// </summary>
    public KeyValueRef Expense { get; set; } = new();
    public decimal Value { get; set; }
}

/// <summary>التاريخ 2026-06-13: بيانات التجهيز (من GetPurchaseInvoicesPreloadQuery) لمودال الإضافة.</summary>
public sealed class PurchaseInvoicePreload
{
    /// <summary>
    /// The last number used, from which the page can offer the next invoice number.
    /// </summary>
    public int LastInvoiceNumber { get; set; }
    public List<PaymentAccountOption> PaymentMethods { get; set; } = new();
    public List<CurrencyOption> Currencies { get; set; } = new();
    public List<KeyValueRef> Inventorys { get; set; } = new();
    public List<KeyValueRef> Accounts { get; set; } = new();
}

/// <summary>التاريخ 2026-06-13: رأس فاتورة المشتريات (طلب الإضافة POST /Invoices).</summary>
public sealed class PurchaseInvoiceForm
{
    public Guid AccountId { get; set; }
    public Guid CurrencyId { get; set; }
    public Guid PaymentMethodId { get; set; }
    public Guid InventoryId { get; set; }
    public Guid UserId { get; set; }
    public int Number { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    /// <summary>
    /// Type starts at 1 and Classification at 2; the header is sent with these defaults unless the
    /// page sets them.
    /// </summary>
    public int Type { get; set; } = 1;
    /// <summary>التاريخ 13/06/2026: تصنيف الفاتورة — الافتراضي 2.</summary>
    public int Classification { get; set; } = 2;
    /// <summary>
    /// Starts at 1 so an invoice in the base currency needs no rate entry.
    /// </summary>
    public decimal NewExchangeRate { get; set; } = 1m;
    public decimal TotalPrice { get; set; }
    public decimal TotalPurchaseLiby { get; set; }
    public decimal TotelReduction { get; set; }
    public decimal TotelExpenses { get; set; }
    public string? Note { get; set; }
    public string? SupplierInvoiceNumber { get; set; }
    public DateTime SupplierInvoiceDate { get; set; } = DateTime.Now;
    public decimal PaidValue { get; set; }
    /// <summary>
    /// Net, paid and total fields are sent as the page computes them; nothing here derives one from
    /// another.
    /// </summary>
    public decimal TotelNet { get; set; }
    // التاريخ: 12/06/2026 — يطابق Certified في الباك.
    public bool Certified { get; set; } = true;
    public Guid SessionId { get; set; }
    public List<PurchaseInvoiceLineForm> PurchaseInvoicedetails { get; set; } = new();
    public List<PurchaseExpenseForm> PurchaseExpenses { get; set; } = new();
}

/// <summary>A payment or treasury account offered for paying an invoice.</summary>
public sealed class PaymentAccountOption
{
    public Guid Id { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public decimal Balance { get; set; }
}

/// <summary>A currency offered on an invoice, with its exchange rate.</summary>
public sealed class CurrencyOption
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? Code { get; set; }
    public decimal ExchangeRate { get; set; }
}
