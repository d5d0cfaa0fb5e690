using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.InventoryDetails
{
    /// <summary>
    /// Purchase is zero, so an unset or default field reads as Purchase.
    /// </summary>
    public enum InventorySource : byte
    {
        /// <summary>
        /// Title keys differ from member names here, so lookups use the keys exactly as written.
        /// </summary>
        [Title("InventorySourcePurchases")]//يعني بوضع عليها مكافئ سوف يبحث عنه وسيجد القيمة في قاموس الترجمة
        Purchase = 0,

        [Title("InventorySourceManufacturing")]
        Manufacturing = 1,

        [Title("Adjustment")]
        Adjustment = 2,

        [Title("InventorySourceTransfer")]
        Transfer = 3,

        [Title("InventorySourceSalesReturn")]
        SalesReturn = 4
    }

}
