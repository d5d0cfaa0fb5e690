/*
 * Event payload for a deleted accounts tree node, keeping only its id, name and number; it is
 * logged as a delete.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1
{
    public class AccountsTreeDeletedDto : IAuditableEvent
    {
        public string AggregateType => "AccountsTree";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid AccountsTreeId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// Only Name feeds the log text; the id and number travel in the payload.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.DeleteMessageName, "بند محاسبي", Name);
    }
}
