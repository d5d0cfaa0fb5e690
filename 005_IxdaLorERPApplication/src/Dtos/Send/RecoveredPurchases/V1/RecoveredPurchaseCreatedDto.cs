/*
 * Carries the snapshot of a newly created recovered purchase linked to a purchase invoice: its id,
 * department, user, number, total, date, paid value, Reminder and optional payment account, plus
 * its lines. RecoveredPurchaseDtoExtensions.ToCreatedDto fills it from the entity. The audit entry
 * is an Add described by number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.RecoveredPurchases.V1;

public class RecoveredPurchaseCreatedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "RecoveredPurchase";
    public string EventType => "Created";
    public int Version => 1;

    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid PurchaseInvoiceId { get; set; }
    public Guid UserId { get; set; }
    public int Number { get; set; }
    public decimal Totel { get; set; }
    public DateTime Date { get; set; }
    public decimal PaidValue { get; set; }
    public decimal Reminder { get; set; }
    public Guid? PaymentAccountId { get; set; }

    /// <summary>
    /// Starts empty, so a recovered purchase with no lines yields an empty list, not null.
    /// </summary>
    public List<RecoveredPurchaseDetailDto> Details { get; set; } = new();

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Add;
    public string BuildAuditDescription() =>
        string.Format(Messages.InsertMessageNumber, "فاتورة مسترد شراء", Number);

    #endregion
}

/// <summary>
/// One recovered purchase line. PurchaseInvoiceDetailId is nullable, so a line need not point to a
/// purchase invoice line.
/// </summary>
public class RecoveredPurchaseDetailDto
{
    public Guid DetailId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public Guid? PurchaseInvoiceDetailId { get; set; }
}
