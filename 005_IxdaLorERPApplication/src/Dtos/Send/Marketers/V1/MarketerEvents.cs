/*
 * Defines the created, updated and deleted events for a marketer and the extension methods that
 * build them from the Marketer entity. Display names are read through the Customer and Account
 * navigations and are kept only for the audit text. They are marked so that System.Text.Json
 * leaves them out of the serialized payload. The update mapping needs the name from before the
 * change to be passed in, because by then the entity holds only the new one.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Marketers.V1;

public class MarketerCreatedDto : IAuditableEvent
{
    public string AggregateType => "Marketer";
    public string EventType => "Created";
    public int Version => 1;
    public Guid MarketerId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid StreetId { get; set; }
    public Guid MarketingAreaId { get; set; }
    public string? CardNumber { get; set; }
    public string? PassportNumber { get; set; }
    public int Classification { get; set; }
    public bool IsDeleted { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// Null when the Customer or its Account is not loaded; string.Format then writes an empty
    /// string in its place.
    /// </summary>
    [JsonIgnore] public string? Name { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Add;
    public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "مسوق", Name);
}

public class MarketerUpdatedDto : IAuditableEvent
{
    public string AggregateType => "Marketer";
    public string EventType => "Updated";
    public int Version => 1;
    public Guid MarketerId { get; set; }
    public Guid CustomerId { get; set; }
    public Guid StreetId { get; set; }
    public Guid MarketingAreaId { get; set; }
    public string? CardNumber { get; set; }
    public string? PassportNumber { get; set; }
    public int Classification { get; set; }
    public bool IsDeleted { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// Filled from the oldName argument of ToUpdatedDto, so it is null unless the caller captured
    /// the name before changing the marketer.
    /// </summary>
    [JsonIgnore] public string? OldName { get; set; }
    [JsonIgnore] public string? Name { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Edit;
    public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "مسوق", OldName, Name);
}

public class MarketerDeletedDto : IAuditableEvent
{
    public string AggregateType => "Marketer";
    public string EventType => "Deleted";
    public int Version => 1;
    /// <summary>
    /// With both ids ignored, the serialized deleted event carries only DepartmentId besides the
    /// fixed type, version and audit-process properties, so it does not identify which marketer was
    /// removed.
    /// </summary>
    [JsonIgnore] public Guid MarketerId { get; set; }
    [JsonIgnore] public Guid CustomerId { get; set; }
    [JsonIgnore] public string? Name { get; set; }
    public Guid? DepartmentId { get; set; }
    public LogProcessType AuditProcessType => LogProcessType.Delete;
    public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "مسوق", Name);
}
public static class MarketerDtoExtensions
{
    public static MarketerCreatedDto ToCreatedDto(this Marketer m) => new()
    {
        MarketerId = m.Id,
        CustomerId = m.CustomerId,
        StreetId = m.StreetId,
        MarketingAreaId = m.MarketingAreaId,
        CardNumber = m.CardNumber,
        PassportNumber = m.PassportNumber,
        Classification = (int)m.Classification,
        IsDeleted = m.IsDeleted,
        CreatedBy = m.CreatedBy,
        CreatedAt = m.CreatedAt,
        DepartmentId = m.DepartmentId,
        Name = m.Customer?.Account?.Name
    };

    /// <summary>
    /// oldName must be read before the customer's account name is changed; passing the current name
    /// makes the audit text show the same value twice.
    /// </summary>
    public static MarketerUpdatedDto ToUpdatedDto(this Marketer m, string? oldName) => new()
    {
        MarketerId = m.Id,
        CustomerId = m.CustomerId,
        StreetId = m.StreetId,
        MarketingAreaId = m.MarketingAreaId,
        CardNumber = m.CardNumber,
        PassportNumber = m.PassportNumber,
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
    /// Unlike the created and updated mappings, this one copies no IsDeleted flag, and the deleted
    /// event has none.
    /// </summary>
    public static MarketerDeletedDto ToDeletedDto(this Marketer m) => new()
    {
        MarketerId = m.Id,
        CustomerId = m.CustomerId,
        Name = m.Customer?.Account?.Name,
        DepartmentId = m.DepartmentId
    };
}
