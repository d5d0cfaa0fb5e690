/*
 * Display row for a movement line: item name with its piece and box quantities.
 */
namespace IxdaLor.ERP.Core.Models.InventoryMovementDetails
{
    public class OutputModel
    {
        public string ItemName { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
    }
}
