/*
 * Carries the new state of an edited recovered purchase: header figures and the full line list,
 * but not the linked invoice or user. ToUpdatedDto fills it, and it reports an Edit to the audit
 * log.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.RecoveredPurchases.V1;

public class RecoveredPurchaseUpdatedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "RecoveredPurchase";
    public string EventType => "Updated";
    public int Version => 1;

    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public int Number { get; set; }
    public decimal Totel { get; set; }
    public DateTime Date { get; set; }
    public decimal PaidValue { get; set; }
    public decimal Reminder { get; set; }
    public Guid? PaymentAccountId { get; set; }

    public List<RecoveredPurchaseDetailDto> Details { get; set; } = new();

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Uses the update-by-number message, so the log names the recovered purchase by its Number.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.UpdateMessageNumber, "فاتورة مسترد شراء", Number);

    #endregion
}
