/*
 * Version 1 audit event for one edited line of an item damage record, logged as an Edit; it
 * flattens the header's fields and the single line's item, inventory and quantities into one
 * payload.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1
{
    public class ItemDamageDetailUpdatedDto: IAuditableEvent
    {
        public string AggregateType => "ItemDamage";
        public string EventType => "DetailUpdated";
        public int Version => 1;
        public Guid ItemDamageId { get; set; }
        public Guid DetailId { get; set; }
        public Guid UserId { get; set; }
        public int Number { get; set; }
        public string? Note { get; set; }
        /// <summary>
        /// TotalPrice is the header's total, copied by ToDetailUpdatedDto, not a price for this
        /// line.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public DamageState DamageState { get; set; }
        public DateTime Date { get; set; }
        public Guid ItemId { get; set; }
        public Guid InventoryId { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
        public decimal OldQuantity { get; set; }
        public Guid? DepartmentId { get; set; }

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// The label depends on DamageState: Adjustment picks the adjustment label and every other
        /// state picks the damage label, with Number filling the next placeholder.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessageNumber, DamageState == DamageState.Adjustment ? "عملية تسوية المخزن" : "عملية تلف اصناف", Number);
    }
}
