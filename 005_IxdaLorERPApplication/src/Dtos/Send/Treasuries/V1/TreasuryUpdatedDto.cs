/*
 * Carries an edited treasury as a version-1 audit event with creation and update stamps, built by
 * TreasuryDtoExtensions.ToUpdatedDto.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using System;
using System.Text.Json.Serialization;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;

public class TreasuryUpdatedDto : IAuditableEvent
{
    public string AggregateType => "Treasury";
    public string EventType => "Updated";
    public int Version => 1;

    public Guid TreasuryId { get; set; }
    public Guid AccountId { get; set; }
    public string Name { get; set; } = null!;
    public bool IsAvailable { get; set; }
    public bool IsDelete { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// OldName only fills the update description next to the new Name and is kept out of
    /// System.Text.Json output. When the caller passes none it is null and formats as empty text.
    /// </summary>
    [JsonIgnore]
    public string? OldName { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Edit;

    public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "خزينة", OldName, Name);
}
