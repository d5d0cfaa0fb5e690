/*
 * Purchase invoice layouts stored as a byte, numbered 0 to 6, each with a Title key.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums;

public enum PurchaseInvoiceViewType : byte
{
    [Title("FirstPurchaseInvoiceView")]
    FirstPurchaseInvoiceView = 0,

    /// <summary>
    /// Fivet takes value 1, which places it before Second at 2.
    /// </summary>
    [Title("FivetPurchaseInvoiceView")]
    FivetPurchaseInvoiceView = 1,

    [Title("SecondPurchaseInvoiceView")]
    SecondPurchaseInvoiceView = 2,

    [Title("TherdPurchaseInvoiceView")]
    TherdPurchaseInvoiceView = 3,

    [Title("FourdPurchaseInvoiceView")]
    FourdPurchaseInvoiceView = 4,

    [Title("SplitPurchaseInvoiceView")]
    SplitPurchaseInvoiceView = 5,

    /// <summary>
    /// The member is named Additional, but its Title key is AdditionalPurchaseInvoiceView.
    /// </summary>
    [Title("AdditionalPurchaseInvoiceView")]
    Additional = 6
}
