/*
 * Version 1 audit event for an edited inventory, logged as an Edit; it repeats the full current
 * inventory state and adds the nullable update stamp.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.Inventories.V1
{
    public class InventoryUpdatedDto: IAuditableEvent
    {
        public string AggregateType => "Inventory";
        public string EventType => "Updated";
        public int Version => 1;

        public Guid InventoryId { get; set; }
        public string Name { get; set; } = default!;

        /// <summary>
        /// OldName is excluded from serialization and holds the pre-edit name for the description
        /// only.
        /// </summary>
        [JsonIgnore]
        public string OldName { get; set; } = null!;
        public string? PlaseId { get; set; }
        public float Area { get; set; }
        public decimal RentValue { get; set; }
        public DateTime StartDate { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public Guid? DepartmentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// For a rename from Main to North, the update template receives the label, then Main, then
        /// North.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessage, "مخزن", OldName, Name);
    }
}
