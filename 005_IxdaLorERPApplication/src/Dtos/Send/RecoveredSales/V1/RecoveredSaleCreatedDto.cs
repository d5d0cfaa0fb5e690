/*
 * Carries the snapshot of a newly created recovered sale linked to a sales invoice. It holds the
 * id, optional department, user, number, total, date, paid value, optional payment account and
 * lines. The audit entry is an Add described by number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.RecoveredSales;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.RecoveredSales.V1;

public class RecoveredSaleCreatedDto : IAuditableEvent, IEventPayload
{
    public string AggregateType => "RecoveredSale";
    public string EventType => "Created";
    public int Version => 1;

    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid SalesInvoiceId { get; set; }
    public Guid UserId { get; set; }
    public int Number { get; set; }
    public decimal Total { get; set; }
    public DateTime Date { get; set; }
    public decimal PaidValue { get; set; }
    public Guid? PaymentAccountId { get; set; }

    public List<RecoveredSaleDetailDto> Details { get; set; } = new();

    #region IAuditableEvent

    public LogProcessType AuditProcessType => LogProcessType.Add;
    /// <summary>
    /// Formats the insert-by-number message with the fixed Arabic label and Number.
    /// </summary>
    public string BuildAuditDescription() =>
        string.Format(Messages.InsertMessageNumber, "فاتورة مسترد مبيعات", Number);

    #endregion
}

/// <summary>
/// One recovered sale line. Unlike the recovered purchase line it carries TotalPrice and no link to
/// an invoice line.
/// </summary>
public class RecoveredSaleDetailDto
{
    public Guid DetailId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
}
