using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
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
        /// The Task is returned without awaiting it, so the business layer's response passes
        /// straight through.
        /// </summary>
        public Task<Response<string>> Handle(UpdateManualRecoveredPurchaseCommand request, CancellationToken cancellationToken)
            => new ManualRecoveredPurchaseBusiness(_parameters).EditAsync(request.Id, request.Input);
    }
}
