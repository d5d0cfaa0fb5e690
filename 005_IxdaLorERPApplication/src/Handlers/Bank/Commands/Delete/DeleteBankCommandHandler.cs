/*
 * Handles bank deletion by passing the id to a fresh BankBusiness built from the application
 * parameters and returning its payload-free DeleteAsync response as it is.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.Delete;

public class DeleteBankCommandHandler(ApplicationParameters _parameters)
  : ICommandHandler<DeleteBankCommand>
{
    public Task<Response> Handle(
      DeleteBankCommand request,
      CancellationToken cancellationToken)
    {
        return new BankBusiness(_parameters).DeleteAsync(request.Id);
    }
}
