/*
 * Carries the V1 update event of a ship: a full snapshot of its current fields plus the nullable
 * update stamp. It is logged as an Edit, with an audit line built from the old and new names.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Ships.V1
{
    public class ShipUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Ship);
        public string EventType => "Updated";
        public int Version => 1;
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string OwnerName { get; set; }
        public string ReferenceNumber { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// System.Text.Json skips this property, so the pre-edit name reaches only
        /// BuildAuditDescription and never the serialized payload. ToUpdatedDto fills it from its
        /// optional originalName argument.
        /// </summary>
        [JsonIgnore]
        public string OriginalName { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Edit;

        public string BuildAuditDescription() =>
            string.Format(Messages.UpdateMessage, "سفينة", OriginalName, Name);
    }
}
