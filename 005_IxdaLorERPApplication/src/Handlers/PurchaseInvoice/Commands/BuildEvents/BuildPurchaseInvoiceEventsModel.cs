/*
 * Empty MediatR request that triggers the purchase-invoice event backfill and is answered with a
 * bool.
 */
using MediatR;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.BuildEvents
{
    public record BuildPurchaseInvoiceEventsModel : IRequest<bool>;
}
