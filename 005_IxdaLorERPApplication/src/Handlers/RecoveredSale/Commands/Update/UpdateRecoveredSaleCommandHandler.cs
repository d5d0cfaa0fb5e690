using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Update;

public class UpdateRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<UpdateRecoveredSaleCommand, string>
{
    private readonly ApplicationParameters _parameters = parameters;
    public Task<Response<string>> Handle(UpdateRecoveredSaleCommand request, CancellationToken cancellationToken)
    {
        return new RecoveredSaleBusiness(_parameters, null).EditAsync(request.Input);
    }
}
