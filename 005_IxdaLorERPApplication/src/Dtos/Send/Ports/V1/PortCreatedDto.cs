/*
 * Carries a created port, with its Id, names, deletion flag and creation stamps, as a version-1
 * event; its audit line formats InsertMessageName with a fixed Arabic label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Ports.V1
{
    public class PortCreatedDto : IAuditableEvent
    {
        public string AggregateType => "Port";
        public string EventType => "Created";
        public int Version => 1;
        public Guid Id { get; set; }
        public string Name { get; set; } = default!;
        public string EnglishName { get; set; } = default!;
        /// <summary>
        /// Copied from the entity's flag rather than fixed to false.
        /// </summary>
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Add;
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, "ميناء", Name);    //  "تم إضافة ميناء: <Name>"
    }
}
