using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.HelpVideos.V1
{
    /// <summary>
    /// Carries the deleted video's id; the title is not serialized, it only fills the description.
    /// </summary>
    public class HelpVideoDeletedDto: IAuditableEvent
    {
        public string AggregateType => "HelpVideo";

        public string EventType => "Deleted";

        public int Version => 1;

        public Guid Id { get; set; }

        [JsonIgnore]
        public string? DeletedTitle { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// A null DeletedTitle is formatted as an empty string by string.Format.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "فيديو شرح", DeletedTitle);
    }
}
