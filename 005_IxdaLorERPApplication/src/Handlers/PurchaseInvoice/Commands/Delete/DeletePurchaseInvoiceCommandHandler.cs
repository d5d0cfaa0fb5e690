/*
 * Handles the delete command by creating a PurchaseInvoiceBusiness over the shared application
 * parameters and returning its DeleteAsync task for the given id. Unlike the query handlers, this
 * handler checks no permission before the call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Delete;

public class DeletePurchaseInvoiceCommandHandler: ICommandHandler<DeletePurchaseInvoiceCommand>
{
    private readonly ApplicationParameters _parameters;
    public DeletePurchaseInvoiceCommandHandler(ApplicationParameters parameters) => _parameters = parameters;

    public Task<Response> Handle(DeletePurchaseInvoiceCommand request, CancellationToken cancellationToken)
    {
        var business = new PurchaseInvoiceBusiness(_parameters);
        return business.DeleteAsync(request.Id);
    }
}
