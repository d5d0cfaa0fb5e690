using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Update
{
    public class UpdateManualRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<UpdateManualRecoveredSaleCommand, string>
    {
        /// <summary>
        /// Edits a manually recovered sale. No permission check runs here, so the request goes
        /// straight to the business layer.
        /// </summary>
        private readonly ApplicationParameters _parameters = parameters;

        /// <summary>
        /// The business object is built for each request from the current parameters, so it only
        /// works with the caller's context. Its Response is returned unchanged.
        /// </summary>
        public Task<Response<string>> Handle(UpdateManualRecoveredSaleCommand request, CancellationToken cancellationToken)
            => new ManualRecoveredSaleBusiness(_parameters).EditAsync(request.Id, request.Input);
    }
}
