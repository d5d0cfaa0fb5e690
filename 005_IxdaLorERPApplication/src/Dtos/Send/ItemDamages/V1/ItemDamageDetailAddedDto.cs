/*
 * Describes one detail line added to an existing item damage record as a version-1 audit event. It
 * flattens the parent record's header (number, note, total, state, date, department) and the
 * line's item, inventory and quantities into a single object. Its audit text is built from the
 * header alone, the same way as for a created damage record.
 */
using System;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1
{
    public class ItemDamageDetailAddedDto : IAuditableEvent
    {
        public string AggregateType => nameof(ItemDamage);
        public string EventType => "DetailAdded";
        public int Version => 1;
        /// <summary>
        /// Identifies the parent damage record, while DetailId identifies the added line within it.
        /// </summary>
        public Guid ItemDamageId { get; set; }
        public Guid DetailId { get; set; }
        public Guid UserId { get; set; }
        public int Number { get; set; }
        public string Note { get; set; }
        public decimal TotalPrice { get; set; }
        public DamageState DamageState { get; set; }
        public DateTime Date { get; set; }
        public Guid ItemId { get; set; }
        public Guid InventoryId { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
        public decimal OldQuantity { get; set; }
        public Guid? DepartmentId { get; set; }
        public LogProcessType AuditProcessType => LogProcessType.Add;
        /// <summary>
        /// The text names the parent's Number, not the detail, so every detail added to one record
        /// logs the same description.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageNumber, DamageState == DamageState.Adjustment ? "عملية تسوية المخزن" : "عملية تلف اصناف", Number);
    }
}
