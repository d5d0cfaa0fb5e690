/*
 * Handles a detail update by forwarding the invoice id, the detail id and the detail input model
 * to PurchaseInvoiceBusiness.UpdateDetailAsync, and returns that task as the handler's result. A
 * fresh business object is built for each request from the injected parameters.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.UpdateDetail;

public class UpdatePurchaseInvoiceDetailCommandHandler : ICommandHandler<UpdatePurchaseInvoiceDetailCommand>
{
    private readonly ApplicationParameters _parameters;


    public UpdatePurchaseInvoiceDetailCommandHandler(ApplicationParameters parameters) => _parameters = parameters;


    /// <summary>
    /// Argument order matters: the invoice id goes first, then the detail id.
    /// </summary>
    public Task<Response> Handle(UpdatePurchaseInvoiceDetailCommand request, CancellationToken cancellationToken)
    {
        var business = new PurchaseInvoiceBusiness(_parameters);

        // Lógica de negocio completa dentro de Business
        return business.UpdateDetailAsync(
            request.InvoiceId,
            request.DetailId,
            request.Detail
        );
    }
}
