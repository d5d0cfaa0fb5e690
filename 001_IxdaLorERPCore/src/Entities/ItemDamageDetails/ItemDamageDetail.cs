/*
 * Records one line of a damage entry: an item in an inventory, with piece and box sizing
 * quantities and an old quantity. The public constructor sets these values, and Modify later
 * overwrites the three quantities in place. The constructor assigns the Inventory and Item objects
 * but not their Guid keys. Neither path sets the ItemDamage reference or ItemDamageId.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Entities.ItemDamageDetails
{
    public class ItemDamageDetail
    {
        private ItemDamageDetail() { } // Required for EF Core

        public Guid Id { get; private set; }
        public Guid InventoryId { get; private set; }
        public Inventory Inventory { get; private set; } = default!;
        public IxdaLor.ERP.Core.Entities.ItemDamages.ItemDamage ItemDamage { get; private set; } = default!;
        public Guid ItemDamageId { get; private set; }
        public Item Item { get; private set; } = default!;
        public Guid ItemId { get; private set; }
        public decimal SizingPieceQuantity { get; private set; }
        public decimal OldQuantity { get; private set; }
        public decimal SizingBoxQuantity { get; private set; }

        /// <summary>
        /// Starts as an empty set, and nothing in this class adds to it.
        /// </summary>
        public ICollection<InventoryDetail> InventoryDetails { get; private set; } = new HashSet<InventoryDetail>();

        /// <summary>
        /// The parent link is absent here; an ItemDamage picks up its details through the
        /// collection passed to its own constructor.
        /// </summary>
        public ItemDamageDetail(Inventory inventory, Item item, decimal sizingPieceQuantity, decimal sizingBoxQuantity, decimal oldQuantity)
        {
            Inventory = inventory;
            Item = item;
            SizingPieceQuantity = sizingPieceQuantity;
            SizingBoxQuantity = sizingBoxQuantity;
            OldQuantity = oldQuantity;
        }

        /// <summary>
        /// Modifies the item damage detail.
        /// </summary>
        /// <param name="sizingPieceQuantity"></param>
        /// <param name="sizingBoxQuantity"></param>
        /// <param name="oldQuantity"></param>
        public void Modify(decimal sizingPieceQuantity, decimal sizingBoxQuantity, decimal oldQuantity)
        {
            // All three quantities are replaced together without checks, so zero or negative
            // values are stored as given.
            SizingPieceQuantity = sizingPieceQuantity;
            SizingBoxQuantity = sizingBoxQuantity;
            OldQuantity = oldQuantity;
        }
    }
}
