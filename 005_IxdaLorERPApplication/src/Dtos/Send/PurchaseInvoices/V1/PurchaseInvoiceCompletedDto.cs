/*
 * Carries the payload for a purchase invoice that reaches the completed stage: its id, optional
 * department, the two final totals and an integer status, under fixed aggregate, event and version
 * labels. It reports itself to the audit log as an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceCompletedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "Completed";
    public int Version => 1;

    public Guid InvoiceId { get; set; }
    public Guid? DepartmentId { get; set; }
    public decimal FinalTotal { get; set; }
    public decimal FinalTotalLiby { get; set; }
    public int Status { get; set; }

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Passes InvoiceId as both the second and third format arguments after the fixed Arabic label.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.UpdateMessage, "فاتورة شراء", InvoiceId, InvoiceId);

    #endregion
}
