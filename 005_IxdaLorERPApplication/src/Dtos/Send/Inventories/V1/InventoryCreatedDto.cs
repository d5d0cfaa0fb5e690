/*
 * Version 1 audit event for a new inventory, logged as an Add; it carries the entity id as
 * InventoryId plus PlaseId, area, rent value, start date, default flag and an optional department.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Inventories.V1
{
    public class InventoryCreatedDto : IAuditableEvent
    {
        public string AggregateType => "Inventory";
        public string EventType => "Created";
        public int Version => 1;

        public Guid InventoryId { get; set; }
        public string Name { get; set; } = default!;
        public string? PlaseId { get; set; }
        public float Area { get; set; }
        public decimal RentValue { get; set; }
        public DateTime StartDate { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? DepartmentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;
        /// <summary>
        /// Only Name reaches the description; numeric fields such as Area and RentValue are payload
        /// data only.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.InsertMessageName, "مخزن", Name);
    }
}
