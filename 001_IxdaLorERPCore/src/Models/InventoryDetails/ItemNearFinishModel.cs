/*
 * Near-expiry item row: name, quantity, nullable expiry date, target account name, measure unit
 * and item pairs, and a piece price.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class ItemNearFinishModel
    {
        public string Name { get;set; }
        public decimal Quantity { get;set; }
        public DateTime? ExpiryDate { get;set; }
        public string TargetAccountName { get;set; }
        public KeyValuePair MeasureUnit { get;set; }
        public KeyValuePair Item { get;set; }
        public decimal PicePrice { get; set; }
        #region Constructor
        public ItemNearFinishModel()
        {
            
        }
        #endregion
    }
}
