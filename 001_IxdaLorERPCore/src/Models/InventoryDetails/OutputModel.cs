/*
 * Inventory detail output linking stock to its purchase. It holds the item pair, quantity,
 * purchase invoice number and detail Guid, purchase price and expenses, an optional expiry date,
 * the inventory name and an alarm-day count.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class OutputModel
    {
        #region Properties
        public Guid Id { get; set; }
        public KeyValuePair Item { get; set; }
        public decimal Quantity { get; set; }

        public int PurchaseInvoiceNumber { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal PurchaseExpenses { get; set; }
        public DateTime? ItemExpiryDate { get; set; }
        public string InventoryName { get; set; }
        public Guid PurchaseInvoiceDetailId { get; set; }
        public int NumberAlarmDays { get; set; }
        /// <summary>
        /// Starts as an empty list, so readers get no null unless a caller assigns one.
        /// </summary>
        public ICollection<ItemMeasureUnitModel> MeasureUnits { get; set; } = new List<ItemMeasureUnitModel>();
        #endregion
        #region Constructor
        public OutputModel()
        {

        }
        #endregion
    }
}
