/*
 * Fills gaps in a new purchase invoice's input, then hands it to the business layer for certified
 * creation. A missing user id becomes the current user's, and a paid invoice with no session gets
 * the current user's open session, or a newly saved one.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PurchaseInvoice.Commands.Create;

public class CreatePurchaseInvoiceCommandHandler : ICommandHandler<CreatePurchaseInvoiceCommand>
{
    private readonly ApplicationParameters _parameters;

    public CreatePurchaseInvoiceCommandHandler(ApplicationParameters parameters) => _parameters = parameters;

    public async Task<Response> Handle(CreatePurchaseInvoiceCommand request, CancellationToken cancellationToken)
    {
        // The input is changed in place, so the business call sees the filled-in user id.
        if (request.Input.UserId == Guid.Empty)
        { request.Input.UserId = _parameters.CurrentUser.Id; }

        // A session is only looked up when PaidValue is above zero; for example, a PaidValue of 0
        // leaves SessionId empty.
        if (request.Input.SessionId == Guid.Empty && request.Input.PaidValue > 0)
        {
            var sessionId = await _parameters.UnitOfWork.Sessions.GetOpenSessionIdAsync(_parameters.CurrentUser.Id);

            if (!sessionId.HasValue)
            {
                var sessionItem = new Session (_parameters.CurrentUser.Id, 0M, _parameters.CurrentUser.RequireAuthenticated().CurrentBranchId);
                
                await _parameters.UnitOfWork.Sessions.AddAsync(sessionItem);
                // The new session is saved in its own CompleteAsync call, before the invoice is
                // created.
                await _parameters.UnitOfWork.CompleteAsync();

                sessionId = sessionItem.Id;
            }

            request.Input.SessionId = sessionId.Value;
        }


        var business = new PurchaseInvoiceBusiness(_parameters);
        return await business.CreateCertifiedAsync(request.Input);
    }
}
