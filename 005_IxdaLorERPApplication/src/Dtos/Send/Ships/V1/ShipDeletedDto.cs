/*
 * Ship deletion event, built by ToDeletedDto from the ship's name alone and logged as a Delete.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Ships.V1
{
    public class ShipDeletedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Ship);
        public string EventType => "Deleted";
        public int Version => 1;

        /// <summary>
        /// System.Text.Json skips this property, so the serialized payload holds only
        /// AggregateType, EventType, Version and AuditProcessType. The name reaches only
        /// BuildAuditDescription.
        /// </summary>
        [JsonIgnore]
        public string DeletedName { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription() =>
            string.Format(Messages.DeleteMessageName, "سفينة", DeletedName);
    }
}
