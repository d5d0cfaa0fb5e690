/*
 * List row for a sales invoice. It holds the number, payment type, status, certification and
 * recovery flags, totals, date and note. It also holds the names of the customer, payment account,
 * user, inventory, ship, port and currency.
 */
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;

namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class OutputModel
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    public PaymentType Type { get; set; }

    /// <summary>
    /// Status defaults to Active and IsCertified defaults to true when not set.
    /// </summary>
    public SalesInvoiceStatus Status { get; set; } = SalesInvoiceStatus.Active;

    public bool IsCertified { get; set; } = true;

    public bool HasRecovered { get; set; }

    /// <summary>
    /// These are stored values only; nothing in this type computes NetValue from TotalValue and
    /// TotalReduction.
    /// </summary>
    public decimal TotalValue { get; set; }

    public decimal TotalReduction { get; set; }

    public decimal NetValue { get; set; }

    public decimal PaidValue { get; set; }

    public DateTime Date { get; set; }

    public string? Note { get; set; }

    public string? TargetAccountName { get; set; }

    public string? PaymentAccountName { get; set; }

    public string? UserName { get; set; }

    /// <summary>
    /// Nullable here, although InputModel.InventoryId is not, so a row can carry no inventory.
    /// </summary>
    public Guid? InventoryId { get; set; }

    public string? InventoryName { get; set; }

    // Ship chandling fields
    public Guid? ShipId { get; set; }
    /// <summary>
    /// Each nullable ship, port and currency id comes with its resolved name as a separate string.
    /// </summary>
    public string? ShipName { get; set; }
    public Guid? PortId { get; set; }
    public string? PortName { get; set; }
    public Guid? CurrencyId { get; set; }
    public string? CurrencyName { get; set; }
}
