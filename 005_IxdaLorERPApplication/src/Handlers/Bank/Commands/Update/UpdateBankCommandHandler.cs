/*
 * Handles bank edits by creating a BankBusiness from the application parameters and returning what
 * its EditAsync gives for the id and input, with no logic of its own.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.Update;

public class UpdateBankCommandHandler(ApplicationParameters _parameters)
  : ICommandHandler<UpdateBankCommand, OutputModel>
{
    public Task<Response<OutputModel>> Handle(
      UpdateBankCommand request,
      CancellationToken cancellationToken)
    {
        return new BankBusiness(_parameters).EditAsync(request.Id, request.Input);
    }
}
