/*
 * Holds one inventory-detail row for stock adjustment, with inventory and item as KeyValuePair
 * values and two derived quantities that split the available stock into whole boxes and loose
 * pieces.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class CustomAdjustmentModelV3
    {
        public Guid InventoryDetailId { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool IsTwoMeasureUnits { get; set; }
        public KeyValuePair Inventory { get; set; }
        public KeyValuePair Item { get; set; }
        public decimal AvailableQuantity { get; set; }
        /// <summary>
        /// With two units, pieces are what remains after whole boxes: 50 available at 12 per box
        /// gives 2. Otherwise every unit counts as a piece. A zero QuantityOfPieces throws
        /// DivideByZeroException while IsTwoMeasureUnits is true.
        /// </summary>
        public decimal PieceQuantity => IsTwoMeasureUnits ? AvailableQuantity % QuantityOfPieces : AvailableQuantity;
        public decimal QuantityOfPieces { get; set; }
        /// <summary>
        /// Counts whole boxes only, because the int cast drops the fraction: 50 / 12 gives 4.
        /// Single-unit items report 0 boxes.
        /// </summary>
        public int BoxQuantity => IsTwoMeasureUnits ? (int)(AvailableQuantity / QuantityOfPieces) : 0;
        public bool ItemAdjustment { get; set; }
        public string? Barcode { get; set; }
        public string? Category { get; set; }
        public DateTime? LastAdjustedAt { get; set; }
    }
}
