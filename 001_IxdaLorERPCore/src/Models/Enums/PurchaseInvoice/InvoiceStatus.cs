/*
 * Shipment progress of a purchase invoice, with explicit values 1 to 4 from Initial through
 * Received.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice
{
    public enum InvoiceStatus
    {
        [Title("Initial")]
        Initial = 1,

        [Title("Shipped")]
        Shipped = 2,

        [Title("PortProcedure")]
        PortProcedure = 3,

        [Title("Received")]
        Received = 4,
    }
}
