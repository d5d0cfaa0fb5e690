/*
 * Event payload for an edited accounts tree node, with the created payload's fields plus the
 * previous name; it is logged as an edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1
{
    public class AccountsTreeUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "AccountsTree";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid AccountsTreeId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        public string Nature { get; set; } = string.Empty;
        public string Level { get; set; } = string.Empty;
        public bool CanDelete { get; set; }
        public bool CanUserAddAccount { get; set; }
        public Guid? ParentId { get; set; }
        public string OldName { get; set; } = string.Empty;

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Fills Messages.UpdateMessage with a fixed Arabic label, OldName, then Name; an OldName
        /// left at its empty default leaves that slot blank.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.UpdateMessage, "بند محاسبي", OldName, Name);
    }
}
