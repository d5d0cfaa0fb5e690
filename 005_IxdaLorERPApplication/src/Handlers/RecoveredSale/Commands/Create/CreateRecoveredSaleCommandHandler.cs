using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Commands.Create;

public class CreateRecoveredSaleCommandHandler(ApplicationParameters parameters) : ICommandHandler<CreateRecoveredSaleCommand, int>
{
    private readonly ApplicationParameters _parameters = parameters;
    public Task<Response<int>> Handle(CreateRecoveredSaleCommand request, CancellationToken cancellationToken)
    {
        return new RecoveredSaleBusiness(_parameters, null).CreateAsync(request.Input);
    }
}
