/*
 * Marketer kinds stored as a byte. VIP takes 3 implicitly after DirectSale = 2.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.Marketers
{
    public enum MarketerClassification : byte
    {
        [Title("Orders")]
        Orders = 1,

        [Title("DirectSale")]
        DirectSale = 2,
        [Title("VIP")] VIP,
    }
}
