/*
 * Version 1 audit event for a deleted group, logged as a Delete; unlike the created and updated
 * events it carries no permission list, only the id and the name, and the name fills the delete
 * template.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Groups.V1
{
    public class GroupDeletedDto: IAuditableEvent
    {
        public string AggregateType => "Group";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;

        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "مجموعة", Name);
    }
}
