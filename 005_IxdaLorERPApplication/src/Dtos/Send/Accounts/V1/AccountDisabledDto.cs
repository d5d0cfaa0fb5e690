/*
 * Event payload raised when an account is disabled, carrying its id, name, number, department and
 * who last updated it and when.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Accounts.V1
{
    public class AccountDisabledDto : IAuditableEvent
    {
        public string AggregateType => "Account";
        public string EventType => "Disabled";
        public int Version => 1;

        public Guid AccountId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        public Guid? DepartmentId { get; set; }
        /// <summary>
        /// Copied from the entity's optional update stamp, so they stay null if it has none.
        /// </summary>
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        // Disabling is logged as a delete of the account.
        public string BuildAuditDescription() =>
            string.Format(Messages.DeleteMessageName, "حساب", Name);
    }
}
