/*
 * Hands the draft id to the business layer's DeleteDraftAsync and returns its response unchanged.
 * This handler makes no checks of its own.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.DeleteDraft;

public class DeleteDraftSalesInvoiceCommandHandler(
    ISalesInvoiceBusiness business)
    : ICommandHandler<DeleteDraftSalesInvoiceCommand>
{
    public Task<Response> Handle(DeleteDraftSalesInvoiceCommand request, CancellationToken cancellationToken)
        => business.DeleteDraftAsync(request.Id);
}
