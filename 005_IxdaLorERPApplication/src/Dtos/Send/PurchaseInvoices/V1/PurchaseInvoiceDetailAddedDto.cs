/*
 * Carries one purchase invoice line added to an existing invoice. The payload holds the invoice
 * and line ids, the item measure unit, the quantity and price figures, the reductions, expenses
 * and LibyPrice, and an optional expiry date.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;

public class PurchaseInvoiceDetailAddedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "PurchaseInvoice";
    public string EventType => "DetailAdded";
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
    /// <summary>
    /// Null when the line has no expiry date.
    /// </summary>
    public DateTime? ExpiryDate { get; set; }

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Uses the insert-by-name message with the string form of DetailId as the name, while
    /// AuditProcessType stays Edit rather than Add.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.InsertMessageName, "فاتورة شراء", DetailId.ToString());

    #endregion
}
