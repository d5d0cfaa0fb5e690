/*
 * Two movement read models. MovementOutputModel totals sales and recoveries per item in piece and
 * box terms, with available stock and measure units. OutputModel is one movement line with its
 * item, date, quantity, unit, target account, type, value and optional before and after
 * quantities.
 */
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement
{
    public class MovementOutputModel
    {
        public string ItemName { get; set; }
        public decimal SalesSizingPiece { get; set; }
        public decimal SalesSizingBox { get; set; }
        public decimal RecoverySizingPiece { get; set; }
        public decimal RecoverySizingBox { get; set; }
        public decimal AvailableQuantity { get; set; }
        public bool IsSizing { get; set; }
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
    }
    public class OutputModel
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }
        public int ItemNumber { get; set; }
        public string ItemName { get; set; }
        public DateTime Date { get; set; }
        public decimal Quantity { get; set; }
        public string MeasureUnitName { get; set; }
        public string? TargetAccountName { get; set; }
        public ItemMovementType ItemMovementType { get; set; }
        /// <summary>
        /// Defaults to 0 when no operation number is assigned.
        /// </summary>
        public int OperationNumber { get; set; } = 0;
        public decimal Value { get; set; }
        /// <summary>
        /// Nullable, so a movement line can carry no before or after quantity.
        /// </summary>
        public decimal? QuantityBefore { get; set; }
        public decimal? QuantityAfter { get; set; }
    }
}
