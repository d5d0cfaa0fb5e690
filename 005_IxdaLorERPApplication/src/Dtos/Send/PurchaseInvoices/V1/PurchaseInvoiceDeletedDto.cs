/*
 * Carries the payload for a deleted purchase invoice: its id, optional department, target account
 * and number. It reports a Delete to the audit log.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceDeletedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "Deleted";
    public int Version => 1;

    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid TargetAccountId { get; set; }
    public int Number { get; set; }

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Delete;
    /// <summary>
    /// Number fills both the second and third format arguments.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.DeleteMessageNumber, "فاتورة شراء", Number, Number);

    #endregion
}
