/*
 * Version 1 audit event for an edited group, logged as an Edit, holding both the previous and the
 * current name plus the current permission names.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Groups.V1
{
    public class GroupUpdatedDto: IAuditableEvent
    {
        public string AggregateType => "Group";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
        public string OldName { get; set; } = null!;

        public List<string> PermissionNames { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// OldName and then Name fill the update template after the group label; a rename from
        /// Sales to Retail passes Sales, then Retail.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "مجموعة", OldName, Name);
    }
}
