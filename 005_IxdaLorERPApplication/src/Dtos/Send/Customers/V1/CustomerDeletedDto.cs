using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Customers.V1
{
    /// <summary>
    /// The customer and department ids are serialized, while the ignored members serve just the
    /// local audit sentence.
    /// </summary>
    public class CustomerDeletedDto : IAuditableEvent, IEventPayload
    {
        public string AggregateType => "Customer";
        public string EventType => "Deleted";
        public int Version => 1;
        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// JsonIgnore keeps the account and name out of the outgoing payload, though they stay
        /// readable in memory.
        /// </summary>
        public Guid CustomerId { get; set; }
        [JsonIgnore]
        public Guid AccountId { get; set; }
        [JsonIgnore]
        public string Name { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;

        /// <summary>
        /// Name is ignored in JSON, so this sentence has to be built before the payload is
        /// serialized and sent.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.DeleteMessageName, "زبون", Name);
    }
}
