/*
 * Inventory display groupings stored as a byte; ByInvoice and ByGroup follow at 3 and 4.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;

public enum InventoryDisplayType : byte

{
    [Title("ByShipment")]
    ByShipment = 0,

    [Title("ByGroupWithDate")]
    ByGroupWithDate = 1,

    [Title("ByGroupWithoutDate")]
    ByGroupWithoutDate = 2,
    [Title("ByInvoice")] ByInvoice,
    [Title("ByGroup")] ByGroup,
}
