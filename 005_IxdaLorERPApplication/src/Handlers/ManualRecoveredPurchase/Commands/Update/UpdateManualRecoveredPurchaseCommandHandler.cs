using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Update
{
    /// <summary>
    /// Edits a manually recovered purchase. Unlike the purchase queries, it does not check
    /// permissions here.
    /// </summary>
    public class UpdateManualRecoveredPurchaseCommandHandler(ApplicationParameters parameters) : ICommandHandler<UpdateManualRecoveredPurchaseCommand, string>
    {
        private readonly ApplicationParameters _parameters = parameters;

        /// <summary>
        /// The business layer's response passes straight through.
        /// </summary>
        public async Task<Response<string>> Handle(UpdateManualRecoveredPurchaseCommand request, CancellationToken cancellationToken)
        {
            // The business requires a session on every edit: the caller's open one when the client sends none.
            request.Input.SessionId = await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(
                request.Input.SessionId, true, _parameters.UnitOfWork, _parameters.CurrentUser);
            return await new ManualRecoveredPurchaseBusiness(_parameters).EditAsync(request.Id, request.Input);
        }
    }
}
