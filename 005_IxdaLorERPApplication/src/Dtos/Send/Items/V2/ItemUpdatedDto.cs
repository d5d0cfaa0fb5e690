/*
 * Reports an edited item as a version-1 audit event. It carries the item's full current state, the
 * same fields as the created event, plus the name before the change. Size level and status are
 * integers, and measure units with their barcodes are nested as in the created event.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Items.V2
{
    public class ItemUpdatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Item);

        public string EventType => "Updated";

        public int Version => 1;

        public Guid ItemId { get; set; }

        public string Name { get; set; }

        public string EnglishName { get; set; }

        public string ProductName { get; set; }

        public string Country { get; set; }

        public float Weightbox { get; set; }

        public int Boxescontainer20 { get; set; }

        public int Boxescontainer40 { get; set; }

        public string Tariff { get; set; }

        public int MinimumQuantity { get; set; }

        public int BoxesBalaita { get; set; }

        public int ItemNumber { get; set; }

        public Guid CategoryId { get; set; }

        public string CategoryName { get; set; }

        public int NumberAlarmDays { get; set; }

        public bool AlertInPurchase { get; set; }

        public bool AlertInSales { get; set; }

        public bool IsSizing { get; set; }

        public int Sizelevel { get; set; }

        public int ItemStatus { get; set; }

        /// <summary>
        /// Set by ToUpdatedDto from its oldName argument; no other before-change value is kept.
        /// </summary>
        public string OldName { get; set; }

        public List<ItemMeasureUnitDto> ItemMeasureUnits { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Edit;

        /// <summary>
        /// Gives the UpdateMessage template the old name first and the new name second. For
        /// example, a rename from A to B fills the arguments as A, then B.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.UpdateMessage, "صنف", OldName, Name);
    }
}
