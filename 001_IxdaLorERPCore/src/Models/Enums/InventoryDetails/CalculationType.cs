/*
 * Inventory pricing methods stored as bytes 1 to 4. LastPrice, RealPrice and ByLastInventory take
 * 2, 3 and 4 from declaration order.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.InventoryDetails
{
    public enum CalculationType : byte
    {
		[Title("Average")]
		Average = 1,

        [Title("LastPrice")]
        LastPrice,

        [Title("RealPrice")]
		RealPrice,
		[Title("ByLastInventory")] ByLastInventory,
    }
}
