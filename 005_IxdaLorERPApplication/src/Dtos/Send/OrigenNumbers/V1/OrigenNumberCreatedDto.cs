/*
 * Carries a created OrigenNumber as a version-1 event and builds its audit line from the
 * InsertMessageName resource, a fixed Arabic label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1
{
    //  Command
    public class OrigenNumberCreatedDto : IAuditableEvent
    {
        public string AggregateType => "OrigenNumber";
        public string EventType => "Created";
        public int Version => 1;
        public Guid OrigenNumberId { get; set; }
        /// <summary>
        /// Starts empty rather than null, so formatting gets a non-null name unless null is
        /// assigned.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, "الرقم الاصلي", Name);    //  "تم إضافة الرقم الاصلي: <Name>"
    }
}
