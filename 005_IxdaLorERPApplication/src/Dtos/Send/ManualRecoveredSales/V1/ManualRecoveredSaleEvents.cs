/*
 * Defines the created and updated events for a manual sales return and the extension methods that
 * build them from the ManualRecoveredSale entity. Each mapping copies the header fields and
 * projects every entity detail into a new detail DTO, so the event holds a snapshot taken when the
 * method runs. The created event is tagged as an add in the audit log and the updated one as an
 * edit, and both describe themselves by document Number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredSales.V1;

public class ManualRecoveredSaleCreatedDto : IAuditableEvent
{
    public string AggregateType => "ManualRecoveredSale";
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
    public string BuildAuditDescription() => string.Format(Messages.InsertMessageNumber, "مسترد مبيعات يدوي", Number);
    public List<ManualRecoveredSaleDetailDto> Details { get; set; } = [];
}

/// <summary>
/// Carries the same header as the created event except TargetAccountId and InventoryId, so the
/// update payload does not report those two values.
/// </summary>
public class ManualRecoveredSaleUpdatedDto : IAuditableEvent
{
    public string AggregateType => "ManualRecoveredSale";
    public string EventType => "Updated";
    public int Version => 1;
    public Guid Id { get; set; }
    public Guid? DepartmentId { get; set; }
    public int Number { get; set; }
    public decimal Total { get; set; }
    public DateTime Date { get; set; }
    public decimal PaidValue { get; set; }
    public Guid? PaymentAccountId { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Uses the update template with the same label and Number, so the created and updated log
    /// entries for one document differ only in their template.
    /// </summary>
    public string BuildAuditDescription() => string.Format(Messages.UpdateMessageNumber, "مسترد مبيعات يدوي", Number);
    public List<ManualRecoveredSaleDetailDto> Details { get; set; } = [];
}

public class ManualRecoveredSaleDetailDto
{
    public Guid DetailId { get; set; }
    public Guid ItemMeasureUnitId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    /// <summary>
    /// Links each returned line to an inventory detail; the purchase return's detail DTO has no
    /// such field and holds a Locations list instead.
    /// </summary>
    public Guid InventoryDetailId { get; set; }
}

/// <summary>
/// Both mappings build detail DTOs with the same projection, where the entity detail's Id becomes
/// DetailId, so a change to the detail fields has to be made in both places. The collection
/// expression runs the projection immediately: a return with three details yields a three-item
/// list, and later edits to the entity's Details do not change it.
/// </summary>
public static class ManualRecoveredSaleDtoExtensions
{
    /// <summary>
    /// A null department on the entity is passed through as a null DepartmentId, matching the
    /// nullable DTO property.
    /// </summary>
    public static ManualRecoveredSaleCreatedDto ToCreatedDto(this Core.Entities.ManualRecoveredSales.ManualRecoveredSale m) => new()
    {
        Id = m.Id,
        DepartmentId = m.DepartmentId,
        Number = m.Number,
        Total = m.Total,
        Date = m.Date,
        PaidValue = m.PaidValue,
        PaymentAccountId = m.PaymentAccountId,
        TargetAccountId = m.TargetAccountId,
        InventoryId = m.InventoryId,
        Details = [.. m.Details.Select(d => new ManualRecoveredSaleDetailDto
        {
            DetailId = d.Id,
            ItemMeasureUnitId = d.ItemMeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            TotalPrice = d.TotalPrice,
            InventoryDetailId = d.InventoryDetailId
        })]
    };
    /// <summary>
    /// Same department rule as ToCreatedDto: a null DepartmentId is sent as
    /// null.
    /// </summary>
    public static ManualRecoveredSaleUpdatedDto ToUpdatedDto(this Core.Entities.ManualRecoveredSales.ManualRecoveredSale m) => new()
    {
        Id = m.Id,
        DepartmentId = m.DepartmentId,
        Number = m.Number,
        Total = m.Total,
        Date = m.Date,
        PaidValue = m.PaidValue,
        PaymentAccountId = m.PaymentAccountId,
        Details = [.. m.Details.Select(d => new ManualRecoveredSaleDetailDto
        {
            DetailId = d.Id,
            ItemMeasureUnitId = d.ItemMeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            TotalPrice = d.TotalPrice,
            InventoryDetailId = d.InventoryDetailId
        })]
    };
}
