/*
 * Handles bank creation by building a new BankBusiness from the injected application parameters
 * for each request and returning its CreateAsync response unchanged; no checks happen here.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.Create;

public class CreateBankCommandHandler(ApplicationParameters _parameters)
  : ICommandHandler<CreateBankCommand, OutputModel>
{
    public Task<Response<OutputModel>> Handle(
      CreateBankCommand request,
      CancellationToken cancellationToken)
    {
        return new BankBusiness(_parameters).CreateAsync(request.Input);
    }
}
