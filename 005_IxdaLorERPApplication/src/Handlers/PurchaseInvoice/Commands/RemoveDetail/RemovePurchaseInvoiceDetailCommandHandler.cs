/*
 * Handles removal of a single detail line by passing the invoice id and the detail id, in that
 * order, to PurchaseInvoiceBusiness.RemoveDetailAsync and returning its Response task unawaited.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.RemoveDetail;

public class RemovePurchaseInvoiceDetailCommandHandler : ICommandHandler<RemovePurchaseInvoiceDetailCommand>
{
    private readonly ApplicationParameters _parameters;


    public RemovePurchaseInvoiceDetailCommandHandler(ApplicationParameters parameters) => _parameters = parameters;


    /// <summary>
    /// Both ids come straight from the command, with no validation or permission check before the
    /// business call.
    /// </summary>
    public Task<Response> Handle(RemovePurchaseInvoiceDetailCommand request, CancellationToken cancellationToken)
    {
        var business = new PurchaseInvoiceBusiness(_parameters);

        // Lógica de negocio completa dentro de Business
        return business.RemoveDetailAsync(
            request.InvoiceId,
            request.DetailId
        );
    }
}
