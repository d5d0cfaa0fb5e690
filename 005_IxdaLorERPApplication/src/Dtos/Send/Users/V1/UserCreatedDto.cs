/*
 * Carries a newly created user as a version-1 audit event with its number, group and department.
 * The Add entry's description fills the insert-by-name template with a fixed Arabic label and the
 * user's Name.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using Messages = IxdaLor.ERP.Core.Resources.Messages;

namespace IxdaLor.ERP.Application.Dtos.Send.Users.V1;

public class UserCreatedDto : IAuditableEvent
{
    public string AggregateType => "User";
    public string EventType => "Created";
    public int Version => 1;

    public Guid UserId { get; set; }
    public string Name { get; set; } = null!;
    public int Number { get; set; }
    public Guid GroupId { get; set; }
    public Guid? DepartmentId { get; set; }

    public LogProcessType AuditProcessType => LogProcessType.Add;
    public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "مستخدم", Name);
}
