using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;

/// <summary>
/// Fills in the defaults the business layer relies on before creating a posted invoice.
/// </summary>
public class CreateSalesInvoiceCommandHandler(
    ISalesInvoiceBusiness business,
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser
) : ICommandHandler<CreateSalesInvoiceCommand, KeyValuePair<int, string>>
{
    public async Task<Response<KeyValuePair<int, string>>> Handle(
        CreateSalesInvoiceCommand request,
        CancellationToken cancellationToken)
    {
        // An empty UserId means the client left it unset, so the invoice is attributed to the
        // caller.
        if (request.Input.UserId == Guid.Empty)
            request.Input.UserId = currentUser.Id;

        await AttachOpenSessionAsync(request.Input, unitOfWork, currentUser);

        return await business.CreateAsync(request.Input);
    }

    /// <summary>
    /// Also used when a draft is certified (SetCertifiedSalesInvoiceCommandHandler).
    /// </summary>
    internal static async Task AttachOpenSessionAsync(Core.Models.SalesInvoice.InputModel input, IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        // Auto-attach to the cashier's open POS session when the client didn't
        // specify one and the sale is paid in cash.
        bool isCashSale = input.PaidValue > 0
            || (input.Payments?.Any(p => p.Value > 0) == true);

        input.SessionId = await AttachOpenSessionAsync(input.SessionId, isCashSale, unitOfWork, currentUser);
    }

    /// <summary>
    /// The session id to use: the client's, else (when one is needed) the caller's open session.
    /// Also used by the sales and purchase return handlers.
    /// </summary>
    internal static async Task<Guid> AttachOpenSessionAsync(Guid sessionId, bool needsSession, IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        // A client-supplied SessionId is kept as is. Credit-only sales, where nothing is paid, are
        // never linked to a session.
        if (sessionId == Guid.Empty && needsSession)
        {
            // Only the current user's open session qualifies, not one opened by another cashier on
            // the branch.
            var openSessionId = await unitOfWork.Sessions.GetOpenSessionIdAsync(currentUser.Id);
            if (openSessionId is null)
            {
                // Auto-open a session so the first sale doesn't silently go
                // unattributed to any session.
                var session = new Core.Entities.Sessions.Session(
                    currentUser.Id, 0, currentUser.RequireAuthenticated().CurrentBranchId);
                // The new session opens with a zero balance, on the caller's current branch.
                await unitOfWork.Sessions.AddAsync(session);
                // The session is saved before the invoice is created, so the invoice never points
                // at an unsaved session.
                await unitOfWork.CompleteAsync();
                openSessionId = session.Id;
            }
            // The value is non-null here, because either an open session was found or one was just
            // created.
            return openSessionId.Value;
        }
        return sessionId;
    }
}
