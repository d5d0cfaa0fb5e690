/*
 * Carries a created measure unit as a version-1 event and builds its audit line by formatting the
 * InsertMessageName resource with a fixed Arabic label and Name.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1
{
    public class MeasureUnitCreatedDto : IAuditableEvent
    {
        public string AggregateType => "MeasureUnit";
        public string EventType => "Created";
        public int Version => 1;
        public Guid MeasureUnitId { get; set; }
        /// <summary>
        /// default! keeps Name null until it is assigned, and string.Format then substitutes an
        /// empty string for it.
        /// </summary>
        public string Name { get; set; } = default!;
        public string EnglishName { get; set; } = default!;
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        public string BuildAuditDescription()
           => string.Format(Messages.InsertMessageName, "وحدة قياس صنف", Name);    //  "تم إضافة وحدة قياس صنف: <Name>"
    }
}
