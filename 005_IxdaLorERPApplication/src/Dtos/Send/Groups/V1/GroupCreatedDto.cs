/*
 * Version 1 audit event for a new user group, logged as an Add, carrying its id, its name and the
 * names of its permissions.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Groups.V1
{
    public class GroupCreatedDto: IAuditableEvent
    {
        public string AggregateType => "Group";
        public string EventType => "Created";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;

        // صلاحيات باسمها
        public List<string> PermissionNames { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Add;
        /// <summary>
        /// Name starts as null! and is set by ToCreatedDto; the description shows the group name
        /// after the group label.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "مجموعة", Name);
    }
}
