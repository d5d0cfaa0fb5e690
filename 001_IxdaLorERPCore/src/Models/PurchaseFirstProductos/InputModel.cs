/*
 * Holds an opening-stock purchase invoice as one form posts it: ids for the account, currency,
 * payment method, user and store, the invoice number and dates, totals, payment data and the
 * lines. Unlike the ordinary purchase invoice input, it has no session id, certification flag or
 * expenses list.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

/// <summary>
/// Opening-stock purchase invoice as entered, with its lines; totals are in the invoice currency
/// (TotalPrice) and in local currency (TotalPurchaseLiby).
/// </summary>
public class InputModel
{
    public Guid AccountId { get; set; }
    public Guid CurrencyId { get; set; }
    public Guid PaymentMethodId { get; set; }
    public Guid UserId { get; set; }
    public Guid InventoryId { get; set; }
    public int Number { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal TotalPurchaseLiby { get; set; }
    public decimal TotelNet { get; set; }
    public decimal TotelReduction { get; set; }
    public decimal TotelExpenses { get; set; }
    public decimal NewExchangeRate { get; set; }
    public decimal PaidValue { get; set; }
    public DateTime SupplierInvoiceDate { get; set; }
    public DateTime Date { get; set; }
    public PaymentType Type { get; set; }
    public InvoiceClassification Classification { get; set; }
    public string SupplierInvoiceNumber { get; set; }
    public string? ImagePath { get; set; }
    public string? Note { get; set; }
    /// <summary>
    /// Starts as an empty list, so a model built without lines reads as empty rather than null.
    /// </summary>
    public List<PurchaseInvoicedetails.InputModel> PurchaseInvoicedetails { get; set; } = new();
}
