/*
 * Version 1 audit event for a deleted inventory, logged as a Delete, whose serialized payload
 * holds only the id and the optional department.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Inventories.V1
{
    public class InventoryDeletedDto : IAuditableEvent
    {
        public string AggregateType => "Inventory";
        public string EventType => "Deleted";
        public int Version => 1;

        public Guid InventoryId { get; set; }
        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// Name is left out of the JSON and only feeds the delete description.
        /// </summary>
        [JsonIgnore]
        public string Name { get; set; } = null!;

        public LogProcessType AuditProcessType => LogProcessType.Delete;
        public string BuildAuditDescription()
        => string.Format(Messages.DeleteMessageName, "مخزن", Name);
    }
}
