/*
 * Edits a manual recovered sale. Unlike the create path, AttachOpenSessionAsync is always called
 * with the flag set to true, whatever the paid value, and its result overwrites the input's
 * SessionId. EditAsync on a new ManualRecoveredSaleBusiness then receives the Id and that updated
 * input, and its response is returned directly.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Update
{
    public class UpdateManualRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<UpdateManualRecoveredSaleCommand, string>
    {
        private readonly ApplicationParameters _parameters = parameters;

        public async Task<Response<string>> Handle(UpdateManualRecoveredSaleCommand request, CancellationToken cancellationToken)
        {
            // The business requires a session on every edit: the caller's open one when the client sends none.
            request.Input.SessionId = await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(
                request.Input.SessionId, true, _parameters.UnitOfWork, _parameters.CurrentUser);
            return await new ManualRecoveredSaleBusiness(_parameters).EditAsync(request.Id, request.Input);
        }
    }
}
