/*
 * Purchase payment terms: cash 1 and Delayed 2, then Cheques 3 and Deposit 4 implicitly.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice
{
    public enum PaymentType
    {
        [Title("CashPaymentType")]
        cash = 1,

        [Title("Delayed")]
        Delayed = 2,
        [Title("Cheques")] Cheques,
        [Title("Deposit")] Deposit,
    }
}
