/*
 * Carries the new state of an edited recovered sale, with the header figures and full line list
 * but without the sales invoice or user. RecoveredSaleDtoExtensions.ToUpdatedDto fills it from the
 * entity, and it reports an Edit to the audit log.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.RecoveredSales.V1;

public class RecoveredSaleUpdatedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "RecoveredSale";
    public string EventType => "Updated";
    public int Version => 1;

    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public int Number { get; set; }
    public decimal Total { get; set; }
    public DateTime Date { get; set; }
    public decimal PaidValue { get; set; }
    public Guid? PaymentAccountId { get; set; }

    public List<RecoveredSaleDetailDto> Details { get; set; } = new();

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Names the recovered sale by its Number through the update-by-number message.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.UpdateMessageNumber, "فاتورة مسترد مبيعات", Number);

    #endregion
}
