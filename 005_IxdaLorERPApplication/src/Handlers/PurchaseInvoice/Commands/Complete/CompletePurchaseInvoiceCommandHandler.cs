/*
 * Handles the complete-invoice command by building a PurchaseInvoiceBusiness from the injected
 * application parameters and returning its CompleteInvoiceAsync task for the command's invoice id,
 * without awaiting it here.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Complete;

public class CompletePurchaseInvoiceCommandHandler : ICommandHandler<CompletePurchaseInvoiceCommand>
{
    private readonly ApplicationParameters _parameters;


    public CompletePurchaseInvoiceCommandHandler(ApplicationParameters parameters) => _parameters = parameters;


    /// <summary>
    /// The Response comes unchanged from the business call; this handler runs no checks of its own
    /// before it.
    /// </summary>
    public Task<Response> Handle(CompletePurchaseInvoiceCommand request, CancellationToken cancellationToken)
    {
        var business = new PurchaseInvoiceBusiness(_parameters);

        // Lógica de negocio completa dentro de Business
        return business.CompleteInvoiceAsync(request.InvoiceId);
    }
}
