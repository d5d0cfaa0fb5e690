/*
 * Carries the removal of one line from a purchase invoice, identified by invoice id and line id
 * with an optional department. It reports a Delete to the audit log.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceDetailRemovedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "DetailRemoved";
    public int Version => 1;

    public Guid InvoiceId { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid DetailId { get; set; }

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Delete;
    /// <summary>
    /// Names the removed line by the string form of DetailId, so the log shows the line's Guid, not
    /// an invoice number.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.DeleteMessageName, "فاتورة شراء", DetailId.ToString());

    #endregion
}
