/*
 * Defines the payload raised when a manual purchase return is created, along with its line DTOs.
 * The event reports its aggregate, event type and version as fixed values and builds its own audit
 * text from the document number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1;

public class ManualRecoveredPurchaseCreatedDto : IAuditableEvent
{
    public string AggregateType => "ManualRecoveredPurchase";
    public string EventType => "Created";
    public int Version => 1;
    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public int Number { get; set; }
    public decimal Total { get; set; }
    public DateTime Date { get; set; }
    public decimal PaidValue { get; set; }
    public Guid? PaymentAccountId { get; set; }
    public Guid TargetAccountId { get; set; }
    public Guid InventoryId { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Add;
    /// <summary>
    /// Passes a fixed label as argument 0 and Number as argument 1 to the
    /// Messages.InsertMessageNumber template; where each one lands depends on that resource's
    /// placeholders.
    /// </summary>
    public string BuildAuditDescription() => string.Format(Messages.InsertMessageNumber, "مسترد مشتريات يدوي", Number);
    /// <summary>
    /// Starts as an empty list, so an event built without details serializes an empty list rather
    /// than null; each line's Locations list starts empty in the same way.
    /// </summary>
    public List<ManualRecoveredPurchaseDetailDto> Details { get; set; } = [];
}

public class ManualRecoveredPurchaseDetailDto
{
    public Guid DetailId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    public List<ManualRecoveredPurchaseLocationDto> Locations { get; set; } = [];
}
