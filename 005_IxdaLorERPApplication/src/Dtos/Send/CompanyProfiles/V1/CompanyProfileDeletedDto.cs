using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.CompanyProfiles.V1
{
    /// <summary>
    /// Carries the deleted profile's id; the name is not serialized, it only fills the description.
    /// </summary>
    public class CompanyProfileDeletedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "CompanyProfile";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid Id { get; set; }

        [JsonIgnore]
        public string DeletedName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "هوية تجارية", DeletedName);
    }
}
