/*
 * Identifies one damaged stock line by item, inventory and detail ids, with its piece and box
 * quantities.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemDamageDetils
{
    public class InputModel
    {
        public Guid ItemId { get; set; }
        public Guid InventoryId { get; set; }
        public Guid InventoryDetailId { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
    }
}
