/*
 * Has exactly the same members as CustomDamageModelV2: an Id, an ItemDamageModel item, inventory
 * and locker pairs, expiry, quantity, source detail id, an int ItemAdjustment and an
 * empty-by-default unit list.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class CustomDamageModelV3
    {
        public Guid Id { get; set; }
        public KeyValuePair Inventory { get; set; }
        public ItemDamageModel Item { get; set; }
        public KeyValuePair Locker { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public decimal Quantity { get; set; }
        public Guid InventoryDetailId { get; set; }
        public int ItemAdjustment { get; set; }
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
    }
}
