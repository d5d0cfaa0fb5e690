/*
 * Purchase invoice classifications. Only Initial and Actual have explicit values; the rest
 * continue in declaration order, so DataEntry is 3 and service is 13.
 */
using IxdaLor.ERP.Core.Models.Enum;
namespace IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice
{
    public enum InvoiceClassification
    {
        [Title("Initial")]
        Initial = 1,

        [Title("Actual")]
        Actual = 2,
        /// <summary>
        /// Inserting or reordering a member from here down changes the stored number of every
        /// member after it.
        /// </summary>
        [Title("DataEntry")] DataEntry,
        [Title("Local")] Local,
        [Title("Purchase")] Purchase,
        [Title("PurchaseInvoice")] PurchaseInvoice,
        [Title("Movable")] Movable,
        [Title("Cash")] Cash,
        [Title("Credit")] Credit,
        [Title("ConsumptionInvoice")] ConsumptionInvoice,
        [Title("Favorite")] Favorite,
        [Title("Factura")] Factura,
        [Title("service")] service,
    }
}
