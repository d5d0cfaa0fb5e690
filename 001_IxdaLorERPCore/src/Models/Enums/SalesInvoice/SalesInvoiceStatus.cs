/*
 * Sales invoice state: Active is 1 and Reversed is 2, so 0 matches neither.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.SalesInvoice
{
    public enum SalesInvoiceStatus
    {
        [Title("Active")]
        Active = 1,

        [Title("Reversed")]
        Reversed = 2
    }
}
