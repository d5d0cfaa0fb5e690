/*
 * Handles the update command by creating a RecoveredPurchaseBusiness per request from the injected
 * ApplicationParameters and handing the edit model to EditAsync.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Business.RecoveredPurchases;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Commands.Update;

public class UpdateRecoveredPurchaseCommandHandler(ApplicationParameters _parameters) : ICommandHandler<UpdateRecoveredPurchaseCommand, string>
{
   
    public Task<Response<string>> Handle(UpdateRecoveredPurchaseCommand request, CancellationToken cancellationToken)
    {
        var business = new RecoveredPurchaseBusiness(_parameters);

        // The task is returned directly, so the string response and any failure come from
        // EditAsync as is; the cancellation token is not forwarded.
        return business.EditAsync(request.Input);
    }
}
