using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1
{
    /// <summary>
    /// Holds no id at all, only a title that is not serialized, so the serialized payload carries
    /// just the fixed type, event and version members.
    /// </summary>
    public class HelpVideoDeletedDto: IAuditableEvent
    {
        public string AggregateType => "HelpVideo";

        public string EventType => "Deleted";

        public int Version => 1;

        [JsonIgnore]
        public string? DeletedTitle { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// A null DeletedTitle is formatted as an empty string by string.Format.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "فيديو شرح", DeletedTitle);
    }
}
