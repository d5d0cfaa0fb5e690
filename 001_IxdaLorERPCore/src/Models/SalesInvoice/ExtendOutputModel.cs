/*
 * Full view of one sales invoice. It covers header values, customer and marketer accounts, payment
 * account and inventory selections, totals and detail lines. It also holds ship chandling data
 * with both ids and resolved names.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class ExtendOutputModel
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    /// <summary>
    /// Date defaults to the construction time and Status defaults to Active.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Now;

    public PaymentType SelectedType { get; set; }

    public SalesInvoiceStatus Status { get; set; } = SalesInvoiceStatus.Active;

    /// <summary>
    /// Starts true, so an instance built without setting it counts as certified.
    /// </summary>
    public bool IsCertified { get; set; } = true;

    public string? Note { get; set; }

    public CustomerAccountModel? SelectedTargetAccount { get; set; }

    public KeyValuePair? SelectedPaymentAccount { get; set; }

    public KeyValuePair? SelectedInventory { get; set; }

    public CustomerAccountModel? SelectedMarketerAccount { get; set; }

    /// <summary>
    /// The totals are plain stored values; this type derives none of them from the others or from
    /// the detail lines.
    /// </summary>
    public decimal TotalValue { get; set; }

    public decimal NetValue { get; set; }

    public decimal PaidValue { get; set; }

    public decimal TotalReduction { get; set; }

    /// <summary>
    /// Starts as an empty HashSet; the line type defines no equality of its own, so lines are
    /// compared by reference.
    /// </summary>
    public ICollection<SalesInvoiceDetail.ExtendOutputModel> InvoiceDetails { get; set; }= new HashSet<SalesInvoiceDetail.ExtendOutputModel>();

    // Ship chandling fields

    public Guid? ShipId { get; set; }

    public Guid? PortId { get; set; }

    /// <summary>
    /// The ship, port and currency ids are nullable, and each is paired with a separate name string
    /// filled alongside it.
    /// </summary>
    public Guid? CurrencyId { get; set; }

    public string? ShipName { get; set; }
    public string? ShipOwnerName { get; set; }
    public string? ShipReferenceNumber { get; set; }
    public string? PortName { get; set; }
    public string? PortEnglishName { get; set; }
    public string? CurrencyName { get; set; }

    /// <summary>
    /// Nullable, so an absent exchange rate and a rate of zero remain distinct values.
    /// </summary>
    public decimal? ExchangeRate { get; set; }
    public string? BankReference { get; set; }
}
