/*
 * One line of an inventory movement: it ties an item to the quantity moved, counted in pieces and
 * in boxes, and holds the inventory detail rows linked to it. The public constructor sets the
 * state once; every property has a private setter and nothing changes it later.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Entities.InventoryMovementDetails
{
    public class InventoryMovementDetail
    {
        /// <summary>
        /// Starts as an empty set, so a new instance can be enumerated without a null check.
        /// </summary>
        public ICollection<InventoryDetail> InventoryDetails { get; private set; } = new HashSet<InventoryDetail>();


        private InventoryMovementDetail()
        {
        }

        /// <summary>
        /// Details
        /// </summary>
        /// <param name="sizingPieceQuantity">كمية التثبيت بالقطع المحولة</param>
        /// <param name="sizingBoxQuantity">كمية التثبيت من الصناديق المحولة</param>
        public InventoryMovementDetail(Item item
            , decimal sizingPieceQuantity, decimal sizingBoxQuantity)
        {
            Item = item;
            SizingPieceQuantity = sizingPieceQuantity;
            SizingBoxQuantity = sizingBoxQuantity;
        }


        #region Properties
        public Guid Id { get; private set; }
        public InventoryMovement InventoryMovement { get; private set; }
        /// <summary>
        /// The constructor sets only the Item navigation. InventoryMovementId, ItemId and the
        /// owning movement are not assigned here.
        /// </summary>
        public Guid InventoryMovementId { get; private set; }
        public Item Item { get; private set; }
        public Guid ItemId { get; private set; }
        public decimal SizingPieceQuantity { get; private set; }
        public decimal SizingBoxQuantity { get; private set; }


        #endregion
    }
}
