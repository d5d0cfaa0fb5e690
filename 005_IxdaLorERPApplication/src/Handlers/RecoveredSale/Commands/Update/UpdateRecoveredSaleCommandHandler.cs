/*
 * Updates a recovered sale by filling in its POS session before calling the recovered-sale
 * business edit. Unlike the create handler, which passes the flag only when something is paid,
 * this one always passes true, so a session is sought regardless of the amounts in the edit model.
 * SessionId is rewritten in place before EditAsync, which reads it.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Update;

public class UpdateRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<UpdateRecoveredSaleCommand, string>
{
    private readonly ApplicationParameters _parameters = parameters;
    public async Task<Response<string>> Handle(UpdateRecoveredSaleCommand request, CancellationToken cancellationToken)
    {
        // The business requires a session on every edit: the caller's open one when the client sends none.
        request.Input.SessionId = await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(
            request.Input.SessionId, true, _parameters.UnitOfWork, _parameters.CurrentUser);
        // The business layer's Response<string> is returned unchanged.
        return await new RecoveredSaleBusiness(_parameters, null).EditAsync(request.Input);
    }
}
