/*
 * Event payload for an edited account, carrying its current fields, the previous name, the branch
 * and tier flag, and creation and update stamps; it is logged as an edit.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Accounts.V1
{
    public class AccountUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "Account";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid AccountId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        public DateTime RegisterDate { get; set; }
        public Guid AccountsTreeId { get; set; }
        /// <summary>
        /// Filled from the mapping's oldName argument and used as the before value in the log text.
        /// </summary>
        public string OldName { get; set; } = string.Empty;

        /// <summary>Owning branch (Department.Id), or null = company-shared. See AccountCreatedDto.</summary>
        public Guid? DepartmentId { get; set; }

        /// <summary>True when the account was (re-)registered at the base tier (DepartmentId null).</summary>
        public bool IsShared { get; set; }

        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Fills Messages.UpdateMessage with a fixed Arabic entity label, then OldName and Name in
        /// that order.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.UpdateMessage, "حساب", OldName, Name);
    }
}
