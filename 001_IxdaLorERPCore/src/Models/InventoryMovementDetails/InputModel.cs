/*
 * One line of an inventory movement: movement and item ids, piece and box quantities, the source
 * invoice detail and the box measure unit quantity.
 */
namespace IxdaLor.ERP.Core.Models.InventoryMovementDetails
{
    public class InputModel
    {
        public Guid InventoryMovementId { get; set; }
        public Guid ItemId { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
        public Guid InvoiceDetailId { get; set; }
        public decimal SizingBoxMeasureUnitQuantity { get; set; }
    }
}
