/*
 * Carries a deleted measure unit's id and name as a version-1 event; its audit line formats
 * DeleteMessageName with a fixed Arabic label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1
{
    public class MeasureUnitDeletedDto : IAuditableEvent
    {
        public string AggregateType => "MeasureUnit";
        public string EventType => "Deleted";
        public int Version => 1;
        public Guid MeasureUnitId { get; set; }
        public string Name { get; set; } = default!;  //  الاسم فقط - لا يُعاد

        /// <summary>
        /// Delete selects the log category, while BuildAuditDescription supplies the text.
        /// </summary>
        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription()
            => string.Format(Messages.DeleteMessageName, "وحدة قياس صنف", Name);   //  "تم حذف وحدة قياس صنف: <Name>"
    }
}
