/*
 * Holds one damage row: inventory, item and locker as KeyValuePair values, an optional expiry, the
 * quantity, the source inventory detail and the item's measure units.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class CustomDamageModel
    {
        public KeyValuePair Inventory { get; set; }
        public KeyValuePair Item { get; set; }
        public KeyValuePair Locker { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public decimal Quantity { get; set; }
        public Guid InventoryDetailId { get; set; }
        public int ItemAdjustment { get; set; }
        /// <summary>
        /// Starts as an empty list, so it can be enumerated without a null check.
        /// </summary>
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
    }
}
