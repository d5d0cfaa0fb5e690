/*
 * Event payload for a newly created bank, carrying its id, name, IsDeleted flag and creator stamp;
 * it is logged as an add.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Banks.V1
{
    public class BankCreatedDto : IAuditableEvent
    {
        public string AggregateType => "Bank";
        public string EventType => "Created";
        public int Version => 1;

        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Formats Messages.InsertMessageName with a fixed Arabic label and Name.
        /// </summary>
        public string BuildAuditDescription() =>
            string.Format(Messages.InsertMessageName, "مصرف", Name);
    }
}
