/*
 * Search modes for a supplier's claims menu; Number follows at 2.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums;

public enum ClaimsMenuSupplierSearchType : byte
{
    [Title("BySupplierNumber")]
    BySupplierNumber = 0,
    [Title("ByInvoiceNumber")]
    ByInvoiceNumber = 1,
    [Title("Number")] Number,
}
