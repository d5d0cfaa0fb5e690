/*
 * Event payload for a new accounts tree node, carrying its name, number, nature and level,
 * deletion and account-adding flags, and parent id; it is logged as an add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.AccountsTrees.V1
{
    public class AccountsTreeCreatedDto : IAuditableEvent
    {
        public string AggregateType => "AccountsTree";
        public string EventType => "Created";
        public int Version => 1;

        public Guid AccountsTreeId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        /// <summary>
        /// Nature and Level hold enum names from ToString, not numeric values.
        /// </summary>
        public string Nature { get; set; } = string.Empty;
        public string Level { get; set; } = string.Empty;
        public bool CanDelete { get; set; }
        public bool CanUserAddAccount { get; set; }
        public Guid? ParentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Formats Messages.InsertMessageName with a fixed Arabic label and Name.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.InsertMessageName, "بند محاسبي", Name);
    }
}
