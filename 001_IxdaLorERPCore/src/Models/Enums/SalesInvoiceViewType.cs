/*
 * Sales invoice layouts stored as a byte: small or big, plain or touch, plus split at 4.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.Enums;


public enum SalesInvoiceViewType : byte
{
    [Title("SmallSizeInvoice")]
    SmallSizeInvoice = 0,
    [Title("BigSizeInvoice")]
    BigSizeInvoice = 1,
    [Title("SmallSizeTouchInvoice")]
    SmallSizeTouchInvoice = 2,
    [Title("BigSizeTouchInvoice")]
    BigSizeTouchInvoice = 3,
    [Title("SplitInvoice")]
    SplitInvoice = 4
}
