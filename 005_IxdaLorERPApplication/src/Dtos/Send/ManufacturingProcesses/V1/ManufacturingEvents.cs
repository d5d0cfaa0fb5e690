/*
 * Defines the created, updated and deleted events for a manufacturing process and the extension
 * methods that fill them from the Manufacturing entity. The created and updated events carry the
 * same fields and differ only in event type, audit process type and audit text. The deleted event
 * carries just Id, Number and IsDeleted. Audit text is built inline from Number rather than from
 * the Messages resources that the sales, marketer and market events use.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.ManufacturingProcesses.V1;

public class ManufacturingCreatedDto : IAuditableEvent
{
    public string AggregateType => "Manufacturing";
    public string EventType => "Created";
    public int Version => 1;
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid InventoryId { get; set; }
    public int Number { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public DateTime Date { get; set; }
    public string? Note { get; set; }
    /// <summary>
    /// Holds the entity's Status enum cast to int, so the payload carries the numeric value, and
    /// renumbering the enum changes what consumers receive.
    /// </summary>
    public int Status { get; set; }
    public bool IsDeleted { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Add;
    /// <summary>
    /// Interpolates Number directly, so process number 42 produces the fixed sentence ending in 42.
    /// </summary>
    public string BuildAuditDescription() => $"تم إنشاء عملية تصنيع رقم {Number}";
}

public class ManufacturingUpdatedDto : IAuditableEvent
{
    public string AggregateType => "Manufacturing";
    public string EventType => "Updated";
    public int Version => 1;
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid InventoryId { get; set; }
    public int Number { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public DateTime Date { get; set; }
    public string? Note { get; set; }
    public int Status { get; set; }
    public bool IsDeleted { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Edit;
    public string BuildAuditDescription() => $"تم تعديل عملية تصنيع رقم {Number}";
}

public class ManufacturingDeletedDto : IAuditableEvent
{
    public string AggregateType => "Manufacturing";
    public string EventType => "Deleted";
    public int Version => 1;
    public Guid Id { get; set; }
    public int Number { get; set; }
    public bool IsDeleted { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Delete;
    public string BuildAuditDescription() => $"تم حذف عملية تصنيع رقم {Number}";
}

public static class ManufacturingDtoExtensions
{
    public static ManufacturingCreatedDto ToCreatedDto(this Manufacturing m) => new()
    {
        Id = m.Id,
        UserId = m.UserId,
        InventoryId = m.InventoryId,
        Number = m.Number,
        Year = m.Year,
        Month = m.Month,
        Date = m.Date,
        Note = m.Note,
        Status = (int)m.Status,
        IsDeleted = m.IsDeleted
    };

    /// <summary>
    /// Copies exactly the same fields as ToCreatedDto, so the two mappings have to be kept in step
    /// when a field is added.
    /// </summary>
    public static ManufacturingUpdatedDto ToUpdatedDto(this Manufacturing m) => new()
    {
        Id = m.Id,
        UserId = m.UserId,
        InventoryId = m.InventoryId,
        Number = m.Number,
        Year = m.Year,
        Month = m.Month,
        Date = m.Date,
        Note = m.Note,
        Status = (int)m.Status,
        IsDeleted = m.IsDeleted
    };

    /// <summary>
    /// Copies IsDeleted as the entity holds it at the time of the call, so the flag reads true only
    /// if the entity was marked deleted before mapping.
    /// </summary>
    public static ManufacturingDeletedDto ToDeletedDto(this Manufacturing m) => new()
    {
        Id = m.Id,
        Number = m.Number,
        IsDeleted = m.IsDeleted
    };
}
