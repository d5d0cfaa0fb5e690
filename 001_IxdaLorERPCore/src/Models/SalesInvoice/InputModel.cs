/*
 * Incoming data for creating a sales invoice. It holds the payment type, totals, customer and
 * marketer accounts, inventory, a single payment account plus a Payments list, and detail lines.
 * It also holds commission rates with their calculation mode and optional ship chandling data with
 * clear flags.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;

namespace IxdaLor.ERP.Core.Models.SalesInvoice;

public class InputModel
{
    public PaymentType Type { get; set; }

    public decimal TotalValue { get; set; }

    public decimal TotalReduction { get; set; }
    public decimal NetValue { get; set; }
    public decimal PaidValue { get; set; }
    public DateTime Date { get; set; }
    public string? Note { get; set; }

    /// <summary>
    /// Optional caller-supplied string; null is allowed.
    /// </summary>
    public string? ClientRequestId { get; set; }

    /// <summary>
    /// Starts as an empty list and sits alongside the single PaymentAccountId; this type does not
    /// tie the two together.
    /// </summary>
    public ICollection<PaymentInputModel> Payments { get; set; } = new List<PaymentInputModel>();

    /// <summary>
    /// The default HashSet compares lines by reference, since SalesInvoiceDetail.InputModel defines
    /// no equality of its own.
    /// </summary>
    public ICollection<SalesInvoiceDetail.InputModel> InvoiceDetails { get; set; } = new HashSet<SalesInvoiceDetail.InputModel>();

    /// <summary>
    /// Starts as null despite its non-nullable type. The null-forgiving initializer only silences
    /// the compiler, so it must be assigned before it is read.
    /// </summary>
    public CustomerAccountModel TargetAccount { get; set; } = null!;

    public Guid PaymentAccountId { get; set; }

    public Guid InventoryId { get; set; }

    /// <summary>
    /// MarketerAccount is nullable, unlike TargetAccount.
    /// </summary>
    public CustomerAccountModel? MarketerAccount { get; set; }

    public Guid UserId { get; set; }

    public decimal DirectSellingCommission { get; set; }

    public decimal OrdersCommission { get; set; }

    public decimal JumletAljumlaCommission { get; set; }

    public decimal JumlaCommission { get; set; }

    public decimal SectoralCommission { get; set; }

    public Guid SessionId { get; set; }

    public CommissionCalculationType CommissionCalculationType { get; set; }

    public bool IsCommissionCalculater { get; set; }

    // Ship chandling fields
    public Guid? CurrencyId { get; set; }
    public decimal? ExchangeRate { get; set; }
    public Guid? ShipId { get; set; }
    public string? BankReference { get; set; }
    public Guid? PortId { get; set; }

    /// <summary>
    /// Each clear flag is a separate input from its nullable id, so a null id and an explicit clear
    /// request arrive as different values.
    /// </summary>
    public bool ClearShip { get; set; }
    public bool ClearPort { get; set; }
    public bool ClearCurrency { get; set; }
}
