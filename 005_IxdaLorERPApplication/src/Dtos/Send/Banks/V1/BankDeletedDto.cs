/*
 * Event payload for a deleted bank whose only data is the name used in the log text; it is logged
 * as a delete.
 */
using System.Text.Json.Serialization;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Banks.V1
{
    // Delete-events carry ONLY the display name (no Id).
    public class BankDeletedDto : IAuditableEvent
    {
        public string AggregateType => "Bank";
        public string EventType     => "Deleted";
        public int    Version       => 1;

        /// <summary>
        /// Excluded from System.Text.Json output, so the name feeds only BuildAuditDescription and
        /// is absent from the serialized payload.
        /// </summary>
        [JsonIgnore]
        public string DeletedName { get; set; } = string.Empty;

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        public string BuildAuditDescription() =>
            string.Format(Messages.DeleteMessageName, "مصرف", DeletedName);
    }
}
