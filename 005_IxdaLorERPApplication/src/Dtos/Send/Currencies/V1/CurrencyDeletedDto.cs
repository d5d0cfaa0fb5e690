/*
 * Version 1 Currency "Deleted" payload whose serialized form holds only CurrencyId. DeletedName is
 * JsonIgnore'd and serves the delete audit sentence, which reads it from the in-memory object.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Currencies.V1
{
    public class CurrencyDeletedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Currency";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid CurrencyId { get; set; }
        [JsonIgnore]
        public string DeletedName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "عُملة", DeletedName);
    }
}
