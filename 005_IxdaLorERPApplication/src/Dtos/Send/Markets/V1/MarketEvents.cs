/*
 * Builds the created, updated and deleted events for a market from the Market entity through the
 * extension methods at the end. The market's display name comes from its customer's account and,
 * like OldName, is held only for the audit description and is skipped by System.Text.Json.
 * OwnerName, by contrast, is part of the payload. The created and updated events carry the same
 * fields, apart from the update's UpdatedBy, UpdatedAt and OldName.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Markets.V1;

public class MarketCreatedDto : IAuditableEvent
{
    public string AggregateType => "Market";
    public string EventType => "Created";
    public int Version => 1;
    public Guid MarketId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid StreetId { get; set; }
    public string? OwnerName { get; set; }
    /// <summary>
    /// Receives the entity's Classification enum as an int, so the numeric value is what gets
    /// serialized.
    /// </summary>
    public int Classification { get; set; }
    public bool IsDeleted { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? DepartmentId { get; set; }
    [JsonIgnore] public string? Name { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Add;
    public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "سوق", Name);
}

public class MarketUpdatedDto : IAuditableEvent
{
    public string AggregateType => "Market";
    public string EventType => "Updated";
    public int Version => 1;
    public Guid MarketId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid StreetId { get; set; }
    public string? OwnerName { get; set; }
    public int Classification { get; set; }
    public bool IsDeleted { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public Guid? DepartmentId { get; set; }
    [JsonIgnore] public string? OldName { get; set; }
    [JsonIgnore] public string? Name { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Edit;
    /// <summary>
    /// Messages.UpdateMessage receives the fixed label, OldName and Name as arguments 0, 1 and 2;
    /// if oldName was null, its slot comes out empty.
    /// </summary>
    public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "سوق", OldName, Name);
}

public class MarketDeletedDto : IAuditableEvent
{
    public string AggregateType => "Market";
    public string EventType => "Deleted";
    public int Version => 1;
    /// <summary>
    /// Only DepartmentId and the fixed properties survive serialization; the market id, customer id
    /// and name serve the audit description alone.
    /// </summary>
    [JsonIgnore] public Guid MarketId { get; set; }
    [JsonIgnore] public Guid CustomerId { get; set; }
    [JsonIgnore] public string? Name { get; set; }
    public Guid? DepartmentId { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Delete;
    public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "سوق", Name);
}

public static class MarketDtoExtensions
{
    public static MarketCreatedDto ToCreatedDto(this Market m) => new()
    {
        MarketId = m.Id,
        CustomerId = m.CustomerId,
        StreetId = m.StreetId,
        OwnerName = m.OwnerName,
        Classification = (int)m.Classification,
        IsDeleted = m.IsDeleted,
        CreatedBy = m.CreatedBy,
        CreatedAt = m.CreatedAt,
        DepartmentId = m.DepartmentId,
        Name = m.Customer?.Account?.Name
    };

    /// <summary>
    /// The caller supplies oldName as it was before the edit, while Name is read from the loaded
    /// navigation after it.
    /// </summary>
    public static MarketUpdatedDto ToUpdatedDto(this Market m, string? oldName) => new()
    {
        MarketId = m.Id,
        CustomerId = m.CustomerId,
        StreetId = m.StreetId,
        OwnerName = m.OwnerName,
        Classification = (int)m.Classification,
        IsDeleted = m.IsDeleted,
        CreatedBy = m.CreatedBy,
        CreatedAt = m.CreatedAt,
        UpdatedBy = m.UpdatedBy,
        UpdatedAt = m.UpdatedAt,
        DepartmentId = m.DepartmentId,
        OldName = oldName,
        Name = m.Customer?.Account?.Name
    };

    /// <summary>
    /// Copies ids that are then ignored in serialization, so they matter only to code that reads
    /// the DTO in process.
    /// </summary>
    public static MarketDeletedDto ToDeletedDto(this Market m) => new()
    {
        MarketId = m.Id,
        CustomerId = m.CustomerId,
        Name = m.Customer?.Account?.Name,
        DepartmentId = m.DepartmentId
    };
}
