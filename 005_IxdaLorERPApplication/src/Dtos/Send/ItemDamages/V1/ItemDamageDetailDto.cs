/*
 * Holds one detail line of an item damage record, nested in the Details list of
 * ItemDamageCreatedDto; it has no audit members of its own.
 */
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.ItemDamages.V1
{
    public class ItemDamageDetailDto
    {
        public Guid DetailId { get; set; }
        public Guid ItemId { get; set; }
        public Guid InventoryId { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
        public decimal OldQuantity { get; set; }
    }
}
