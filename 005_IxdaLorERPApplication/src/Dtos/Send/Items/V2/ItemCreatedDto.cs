/*
 * Reports a newly created item as a version-1 audit event. It carries the item's catalog, packing,
 * alert and status fields together with its measure units and their barcodes. Enum-backed size
 * level and status travel as plain integers, and the category name is copied beside its id.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.Items.V2
{
    public class ItemCreatedDto : IAuditableEvent
    {
        public string AggregateType => nameof(Item);

        public string EventType => "Created";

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

        /// <summary>
        /// Null when the item's Category navigation was not loaded, because ToCreatedDto reads it
        /// with a null-conditional.
        /// </summary>
        public string CategoryName { get; set; }

        public int NumberAlarmDays { get; set; }

        public bool AlertInPurchase { get; set; }

        public bool AlertInSales { get; set; }

        public bool IsSizing { get; set; }

        /// <summary>
        /// Holds the numeric value of the entity's size level enum, cast in ToCreatedDto;
        /// ItemStatus is carried the same way.
        /// </summary>
        public int Sizelevel { get; set; }

        public int ItemStatus { get; set; }

        public List<ItemMeasureUnitDto> ItemMeasureUnits { get; set; } = new();

        public LogProcessType AuditProcessType => LogProcessType.Add;

        /// <summary>
        /// Names the item by Name only; ItemNumber does not appear in the text.
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(Messages.InsertMessageName, "صنف", Name);
    }
}
