/*
 * Creates a recovered sale by attaching a POS session to the input and then handing the input to
 * the recovered-sale business class. The session step runs first because it overwrites
 * Input.SessionId, and CreateAsync reads the updated value.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Create;

public class CreateRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<CreateRecoveredSaleCommand, int>
{
    private readonly ApplicationParameters _parameters = parameters;
    public async Task<Response<int>> Handle(CreateRecoveredSaleCommand request, CancellationToken cancellationToken)
    {
        // A cash refund is recorded in the caller's open POS session when the client sends none.
        request.Input.SessionId = await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(
            request.Input.SessionId, request.Input.PaidValue > 0, _parameters.UnitOfWork, _parameters.CurrentUser);
        // CreateAsync's Response<int> is returned as-is, success or failure.
        return await new RecoveredSaleBusiness(_parameters, null).CreateAsync(request.Input);
    }
}
