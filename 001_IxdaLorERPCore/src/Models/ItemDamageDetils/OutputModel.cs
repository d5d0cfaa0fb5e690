/*
 * Reports one damage detail: item and inventory names, damaged piece and box quantities, the old
 * quantity and a box unit quantity.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemDamageDetils
{
    public class OutputModel
    {
        public String ItemName { get; set; }
        public decimal SizingPieceQuantity { get; set; }
        public decimal SizingBoxQuantity { get; set; }
        public String InventoryName { get; set; }
        public decimal OldQuantity { get; set; }
        public decimal SizingBoxMeasureUnitQuantity { get; set; }
    }
}
