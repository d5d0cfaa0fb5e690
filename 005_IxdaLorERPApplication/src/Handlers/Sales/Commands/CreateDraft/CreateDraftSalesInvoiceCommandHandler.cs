/*
 * Passes the draft input as sent to the business layer's uncertified create. Unlike the cart
 * handler, it re-prices nothing and fills no user or session.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.CreateDraft;

public class CreateDraftSalesInvoiceCommandHandler(
    ISalesInvoiceBusiness business
) : ICommandHandler<CreateDraftSalesInvoiceCommand, KeyValuePair<int, Guid>>
{
    /// <summary>
    /// Returns the business task directly, without awaiting it here.
    /// </summary>
    public Task<Response<KeyValuePair<int, Guid>>> Handle(
        CreateDraftSalesInvoiceCommand request,
        CancellationToken cancellationToken)
        => business.CreateUncertifiedAsync(request.Input);
}
