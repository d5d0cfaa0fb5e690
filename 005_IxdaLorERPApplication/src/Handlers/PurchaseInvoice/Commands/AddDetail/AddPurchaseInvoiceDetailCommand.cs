/*
 * Adds a detail line to an existing purchase invoice. It hands the invoice id and input model to a
 * fresh PurchaseInvoiceBusiness built from the shared application parameters, passing the other
 * two constructor arguments as null.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.AddDetail;

public sealed record AddPurchaseInvoiceDetailCommand(Guid InvoiceId, InputModel Detail) : ICommand<Guid>;

public class AddPurchaseInvoiceDetailCommandHandler : ICommandHandler<AddPurchaseInvoiceDetailCommand, Guid>
{
    private readonly Application.ApplicationParameters _parameters;

    public AddPurchaseInvoiceDetailCommandHandler(Application.ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public Task<Response<Guid>> Handle(
        AddPurchaseInvoiceDetailCommand request,
        CancellationToken cancellationToken)
    {
        var business = new PurchaseInvoiceBusiness(_parameters, null, null);

        // The business task is returned without awaiting, so its Guid result or failure reaches
        // the caller unchanged.
        return business.AddDetailAsync(
            request.InvoiceId,
            request.Detail
        );
    }
}
