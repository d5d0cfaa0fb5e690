/*
 * Carries a group of purchase invoice lines added to one invoice in a single event. BatchIndex
 * tells the batches apart. The audit entry is an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceDetailBatchAddedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "DetailBatchAdded";
    public int Version => 1;

    public Guid InvoiceId { get; set; }
    public Guid? DepartmentId { get; set; }
    public List<PurchaseInvoiceDetailDto> Details { get; set; } = new();

    public int BatchIndex { get; set; }


    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// The third argument is the line count: a batch of 25 lines passes 25, and the default empty
    /// list passes 0.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.UpdateMessage, "فاتورة شراء", InvoiceId, Details.Count);

    #endregion
}
