/*
 * Version 1 audit event for a new stock transfer between two inventories, logged as an Add, with
 * the source and target inventory ids, date, note and number.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.InventoryMovements.V1
{
    public class InventoryMovementCreatedDto : IAuditableEvent
    {
        public string AggregateType => "InventoryMovement";
        public string EventType => "Created";
        public int Version => 1;
        public Guid Id { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string? Note { get; set; }
        public Guid FromInventoryId { get; set; }
        public Guid ToInventoryId { get; set; }
        public Guid UserId { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// The description is an inline Arabic string rather than a Messages template, with Number
        /// interpolated at its end; number 15 yields text ending in 15.
        /// </summary>
        public string BuildAuditDescription()
        => $"تم إضافة مناقلة مخزون رقم {Number}";
    }
}
