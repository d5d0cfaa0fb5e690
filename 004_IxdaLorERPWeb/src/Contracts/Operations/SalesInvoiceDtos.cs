/*
 * Data shapes for the sales invoice page. SalesInvoicePreload supplies the cash customer, the sale
 * inventories, the payment accounts and a default payment method. SalesInvoiceForm carries the
 * invoice header, the chosen customer as a full CustomerAccountOption, the payments and the line
 * items. None of these classes computes totals; every value is set by the caller and sent as it
 * stands.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Web.Contracts.Items;

namespace IxdaLor.ERP.Web.Contracts.Operations;

/// <summary>التاريخ: 13/06/2026 — عميل النقدي (يطابق SalesInvoicesPreload.CashCustomer).</summary>
public sealed class CustomerAccountOption
{
    public Guid AccountId { get; set; }
    public Guid MarketerId { get; set; }
    public Guid MarketId { get; set; }
    public string? Name { get; set; }
    public int Type { get; set; }
    public int? DefaultSaleType { get; set; }
}

/// <summary>التاريخ: 13/06/2026 — مخزن البيع.</summary>
public sealed class SalesInventoryOption
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public bool IsDefault { get; set; }
}

/// <summary>التاريخ: 13/06/2026 — SalesInvoicesPreload.</summary>
public sealed class SalesInvoicePreload
{
    /// <summary>
    /// The cash customer and the default payment method are both nullable, so readers must check
    /// for null before using them.
    /// </summary>
    public CustomerAccountOption? CashCustomer { get; set; }
    public List<SalesInventoryOption> Inventories { get; set; } = new();
    public List<PaymentAccountOption> PaymentAccounts { get; set; } = new();
    public KeyValueRef? DefaultPaymentMethod { get; set; }
}

/// <summary>التاريخ: 13/06/2026 — SalesInvoicePaymentDto.</summary>
public sealed class SalesPaymentForm
{
    public Guid PaymentAccountId { get; set; }
    public decimal Value { get; set; }
}

/// <summary>التاريخ: 13/06/2026 — AddSalesInvoicesRequest + TargetAccount (العميل المختار الكامل).</summary>
public sealed class SalesInvoiceForm
{
    public int Type { get; set; } = 1;
    /// <summary>
    /// Date comes from the local clock when the form object is created, so a form left open keeps
    /// its creation time unless it is changed.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Now;
    public decimal TotalValue { get; set; }
    public decimal TotalReduction { get; set; }
    public decimal NetValue { get; set; }
    public decimal PaidValue { get; set; }
    public string? Note { get; set; }
    public Guid PaymentAccountId { get; set; }
    public Guid InventoryId { get; set; }
    public Guid UserId { get; set; }
    public Guid SessionId { get; set; }
    /// <summary>التاريخ 13/06/2026: العميل المختار الكامل.</summary>
    public CustomerAccountOption TargetAccount { get; set; } = new();
    public List<SalesPaymentForm> Payments { get; set; } = new();
    public List<SalesInvoiceLineForm> InvoiceDetails { get; set; } = new();
}

/// <summary>One sales invoice line (SalesInvoiceDetail.InputModel).</summary>
public sealed class SalesInvoiceLineForm
{
    public Guid ItemId { get; set; }
    public string? ItemName { get; set; }
    public Guid MeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal Reduction { get; set; }
    public decimal NetValue { get; set; }
}
