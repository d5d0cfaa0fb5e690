/*
 * Item condition stored as a byte: Available 1, Damaged 2, NotGood 3. The value 0 names no state.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.InventoryDetails
{
    public enum ItemState : byte
    {
        [Title("Available")]
        Available = 1,

        [Title("Damaged")]
        Damaged = 2,

        [Title("NotGood")]
        NotGood = 3
    }
}
