/*
 * Carries the full snapshot of a newly created purchase invoice. It holds the header's accounts,
 * currency, user and inventory ids, its numbering by number, year and month, and its totals,
 * exchange rates, dates and flags. It also holds its lines and expenses as nested lists. The fixed
 * aggregate, event and version values label it as version 1 of the created event. For the audit
 * log it reports an Add, described by invoice number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceCreatedDto : IAuditableEvent, IEventPayload
{
    /// <summary>
    /// AggregateType, EventType and Version are get-only expression members, so every instance
    /// carries the same three values and callers cannot change them.
    /// </summary>
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "Created";
    public int Version => 1;

    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid TargetAccountId { get; set; }
    public Guid PaymentAccountId { get; set; }
    public Guid CurrencyId { get; set; }
    public Guid UserId { get; set; }
    public Guid InventoryId { get; set; }
    public int Number { get; set; }
    public ushort Year { get; set; }
    public byte Month { get; set; }
    public int PolicyNumber { get; set; }
    public decimal Totel { get; set; }
    public decimal TotelLiby { get; set; }
    public decimal NewExchangeRate { get; set; }
    public decimal PaidValue { get; set; }
    public decimal TotelReduction { get; set; }
    public decimal TotelExpenses { get; set; }
    public decimal ExchangeRate { get; set; }
    public DateTime SupplierInvoiceDate { get; set; }
    public DateTime ExpectedArravalDate { get; set; }
    public DateTime ExpectedExitDate { get; set; }
    public DateTime Date { get; set; }
    public int Status { get; set; }
    public int Type { get; set; }
    public int Classification { get; set; }
    public string? SupplierInvoiceNumber { get; set; }
    public string? ImagePath { get; set; }
    public string? Note { get; set; }
    public bool IsCertified { get; set; }
    public bool IsInternalBranchInvoice { get; set; }
    public Guid? LinkedInvoiceId { get; set; }

    /// <summary>
    /// Both lists start as empty lists rather than null, so a payload built without lines or
    /// expenses can still be enumerated and counted.
    /// </summary>
    public List<PurchaseInvoiceDetailDto> Details { get; set; } = new();
    public List<PurchaseInvoiceExpenseDto> Expenses { get; set; } = new();

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Add;
    /// <summary>
    /// The log text is built from the insert-by-number message, the fixed Arabic label and Number,
    /// so it names the invoice by its number, not its Guid.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.InsertMessageNumber, "فاتورة شراء", Number);

    #endregion
}
