/*
 * Carries the new values of one changed purchase invoice line. It holds the same fields as the
 * detail-added payload, keyed by invoice id and line id, under the DetailUpdated event type. The
 * audit entry is an Edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceDetailUpdatedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "DetailUpdated";
    public int Version => 1;

    public Guid InvoiceId { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid DetailId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotelReduction { get; set; }
    public decimal Reduction { get; set; }
    public decimal TotalExpenses { get; set; }
    public decimal LibyPrice { get; set; }
    public DateTime? ExpiryDate { get; set; }

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Passes the string form of DetailId as both the second and third format arguments after the
    /// fixed Arabic label, so the log names the changed line, not the invoice.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.UpdateMessage, "فاتورة شراء", DetailId.ToString(), DetailId.ToString());

    #endregion
}
