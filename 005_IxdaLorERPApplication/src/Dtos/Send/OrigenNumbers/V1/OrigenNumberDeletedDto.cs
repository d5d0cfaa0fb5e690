/*
 * Carries a deleted OrigenNumber's id and name as a version-1 event whose audit line comes from
 * DeleteMessageName, a fixed Arabic label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.OrigenNumbers.V1
{
    public class OrigenNumberDeletedDto : IAuditableEvent
    {
        public string AggregateType => "OrigenNumber";
        public string EventType => "Deleted";
        public int Version => 1;
        public Guid OrigenNumberId { get; set; }
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Delete picks the log category, and Name supplies the only variable part of the text.
        /// </summary>
        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, "الرقم الاصلي", Name);   //  "تم حذف الرقم الاصلي: <Name>"
    }
}
