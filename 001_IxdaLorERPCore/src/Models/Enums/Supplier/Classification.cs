/*
 * Supplier kinds. Manual follows Foreigner = 2 and so takes 3.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.Supplier
{
    public enum Classification
    {
        [Title("Sweetened")]
        Sweetened = 1,

        [Title("Foreigner")]
        Foreigner = 2,
        [Title("Manual")] Manual,
    }
}
