/*
 * Handles the create command by building a RecoveredPurchaseBusiness from the injected
 * ApplicationParameters and passing the command's input model to CreateAsync.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Business.RecoveredPurchases;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Commands.Create;

public class CreateRecoveredPurchaseCommandHandler(ApplicationParameters _parameters) : ICommandHandler<CreateRecoveredPurchaseCommand>
{
   
    public Task<Response> Handle(CreateRecoveredPurchaseCommand request, CancellationToken cancellationToken)
    {
        var business = new RecoveredPurchaseBusiness(_parameters);

        // The business task is returned without awaiting, so its Response, success or failure,
        // becomes the handler's result unchanged.
        return business.CreateAsync(request.Input);
    }
}
