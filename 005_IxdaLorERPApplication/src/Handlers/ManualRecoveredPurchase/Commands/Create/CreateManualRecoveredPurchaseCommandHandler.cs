/*
 * Creates a manual recovered purchase. It borrows the session-attachment step from the sales
 * invoice handler, then hands the updated input to ManualRecoveredPurchaseBusiness. All services
 * come from one injected ApplicationParameters. This handler itself does no permission check.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Create;

public class CreateManualRecoveredPurchaseCommandHandler : ICommandHandler<CreateManualRecoveredPurchaseCommand, CreatedModel>
{
    private readonly ApplicationParameters _parameters;

    public CreateManualRecoveredPurchaseCommandHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public async Task<Response<CreatedModel>> Handle(CreateManualRecoveredPurchaseCommand request,
        CancellationToken cancellationToken)
    {
        // Cash received is recorded in the caller's open POS session when the client sends none.
        request.Input.SessionId = await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(
            request.Input.SessionId, request.Input.PaidValue > 0, _parameters.UnitOfWork, _parameters.CurrentUser);
        // The business object is built after SessionId has been overwritten, so CreateAsync sees
        // the session chosen above.
        var business = new ManualRecoveredPurchaseBusiness(_parameters);
        return await business.CreateAsync(request.Input);
    }
}
