/*
 * Version 1 audit event for an edited item damage record, logged as an Edit, carrying the header
 * fields and the full current list of line DTOs.
 */
using IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1
{
    public class ItemDamageUpdatedDto: IAuditableEvent
    {
        public string AggregateType => "ItemDamage";
        public string EventType => "Updated";
        public int Version => 1;
        public Guid Id { get; set; }       // ItemDamageId
        public Guid UserId { get; set; }
        public int Number { get; set; }
        public string? Note { get; set; }
        public decimal TotalPrice { get; set; }
        public DamageState DamageState { get; set; }
        public DateTime Date { get; set; }
        public Guid? DepartmentId { get; set; }
        /// <summary>
        /// Details starts as an empty list, so an event built without lines serializes an empty
        /// array rather than null.
        /// </summary>
        public List<ItemDamageDetailDto> Details { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// The label here is fixed to the damage label whatever DamageState holds, followed by
        /// Number.
        /// </summary>
        public string BuildAuditDescription() => string.Format(Messages.UpdateMessageNumber, "عملية تلف اصناف", Number);
    }
}
