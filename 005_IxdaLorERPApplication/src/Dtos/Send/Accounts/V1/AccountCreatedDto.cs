using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Accounts.V1
{
    /// <summary>
    /// This is the creation event for an account. Type holds the enum's name as text, not its
    /// numeric value.
    /// </summary>
    public class AccountCreatedDto : IAuditableEvent
    {
        public string AggregateType => "Account";
        public string EventType => "Created";
        public int Version => 1;

        public Guid AccountId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Number { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        public DateTime RegisterDate { get; set; }
        public Guid AccountsTreeId { get; set; }

        /// <summary>
        /// The owning branch (Department.Id), or null for the company-shared (base) tier.
        /// </summary>
        public Guid? DepartmentId { get; set; }

        /// <summary>True when the account was registered at the base tier (DepartmentId null).</summary>
        public bool IsShared { get; set; }

        /// <summary>
        /// IsShared is derived from DepartmentId and must stay consistent with it. ToCreatedDto
        /// sets it as DepartmentId is null.
        /// </summary>
        public LogProcessType AuditProcessType => LogProcessType.Add;

        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public string BuildAuditDescription() =>
            string.Format(Messages.InsertMessageName, "حساب", Name);
    }
}
