/*
 * Carries a user deletion as a version-1 audit event holding only the id and Name. Name is kept
 * because the Delete description is built from it, and no department is recorded.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Users.V1;

public class UserDeletedDto : IAuditableEvent
{
    public string AggregateType => "User";
    public string EventType => "Deleted";
    public int Version => 1;

    public Guid UserId { get; set; }
    public string Name { get; set; } = null!;

    public LogProcessType AuditProcessType => LogProcessType.Delete;
    public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "مستخدم", Name);
}
