/*
 * Display model for an inventory detail line. Every property reads and writes its private backing
 * field directly with no added logic, and MeasureUnits starts as an empty list.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class InventoryDetailsOutputModel
    {
        /// <summary>
        /// Starts as an empty list, but the setter accepts any value, null included.
        /// </summary>
        private ICollection<ItemMeasureUnitModel> _measureUnits = new List<ItemMeasureUnitModel>();
        private decimal _sizingPiece;
        private decimal _sizingBox;
        private string _item;
        private string _inventoryName;
        private DateTime? _itemExpiryDate;
        private decimal _purchasePrice;
        private decimal _boxPurchasePrice;
        public Guid Id { get;set; }
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get => _measureUnits; set => _measureUnits = value; }
        public decimal PurchasePrice { get => _purchasePrice; set => _purchasePrice = value; }
        public decimal BoxPurchasePrice { get => _boxPurchasePrice; set => _boxPurchasePrice = value; }
        public DateTime? ItemExpiryDate { get => _itemExpiryDate; set => _itemExpiryDate = value; }
        /// <summary>
        /// Formats the expiry date with ToShortDateString, so the text follows the current culture.
        /// When no date is set, it returns a fixed Arabic text meaning none.
        /// </summary>
        public string StrExpiryDate => ItemExpiryDate.HasValue ? ItemExpiryDate.Value.ToShortDateString() : "لايوجد";
        public string InventoryName { get => _inventoryName; set => _inventoryName = value; }
        public string Item { get => _item; set => _item = value; }
        public decimal SizingPiece { get => _sizingPiece; set => _sizingPiece = value; }
        public decimal SizingBox { get => _sizingBox; set => _sizingBox = value; } 

        #region Constructor
        public InventoryDetailsOutputModel()
        {

        }
        #endregion


    }
}
