/*
 * Records a new manual recovered sale. Before the business call, the input's SessionId goes
 * through AttachOpenSessionAsync, and the result is written back onto the input. The flag passed
 * to that call is true only when PaidValue is above zero, so a PaidValue of 0 passes false.
 * CreateAsync then receives that same mutated input, so the session step must come first.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Create
{
    public class CreateManualRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<CreateManualRecoveredSaleCommand, CreatedModel>
    {
        private readonly ApplicationParameters _parameters = parameters;

        public async Task<Response<CreatedModel>> Handle(CreateManualRecoveredSaleCommand request, CancellationToken cancellationToken)
        {
            // A cash refund is recorded in the caller's open POS session when the client sends none.
            request.Input.SessionId = await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(
                request.Input.SessionId, request.Input.PaidValue > 0, _parameters.UnitOfWork, _parameters.CurrentUser);
            return await new ManualRecoveredSaleBusiness(_parameters).CreateAsync(request.Input);
        }
    }
}
