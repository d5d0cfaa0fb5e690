/*
 * Holds one output row: the item as a KeyValuePair, the quantity, the inventory detail it draws on
 * and the item's measure units, which default to an empty list.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class CustomOutputModel
    {
        public Guid Id { get; set; }
        public KeyValuePair Item { get; set; }
        public decimal Quantity { get; set; }
        public Guid InventoryDetailId { get; set; }
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
    }
}
