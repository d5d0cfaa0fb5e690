/*
 * Product lookup modes. OrigenNumber keeps the title key ByOrigenNumber, and ByCode takes 4
 * implicitly after it.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.ItemDamages
{
    public enum ProductSearch
    {
        [Title("ByBarcode")]
        ByBarcode = 1,

        [Title("ByName")]
        ByName = 2,

        [Title("ByOrigenNumber")]
        OrigenNumber = 3,
        [Title("ByCode")] ByCode,
    }
}
