/*
 * Carries an edited user as a version-1 audit event whose Edit description pairs OldName with the
 * new Name.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Users.V1;

public class UserUpdatedDto : IAuditableEvent
{
    public string AggregateType => "User";
    public string EventType => "Updated";
    public int Version => 1;

    public Guid UserId { get; set; }
    public string Name { get; set; } = null!;
    public int Number { get; set; }
    public Guid GroupId { get; set; }
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// Unlike the treasury update event, OldName has no JsonIgnore, so it goes into the
    /// System.Text.Json payload as well as the description.
    /// </summary>
    public string? OldName { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Edit;
    public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "مستخدم", OldName, Name);
}
