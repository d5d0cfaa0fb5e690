/*
 * Returns one bank by id for users holding ViewBank. The permission is checked first, then the
 * repository lookup runs. A null result becomes a NotFound failure carrying the bank-not-found
 * message, and a found bank is reduced to an output model holding only its id and name.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using MediatR;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBank;

public record GetBankQuery(Guid Id) : IQuery<OutputModel>;

public class GetBankQueryHandler(
    IUnitOfWork _unitOfWork,
    ICurrentUser _currentUser)
    : IQueryHandler<GetBankQuery, OutputModel>
{
    public async Task<Response<OutputModel>> Handle(
        GetBankQuery request,
        CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewBank))
            return Response.Fail(ResponseState.Unauthorized);

        var bank = await _unitOfWork.Banks.GetByIdAsync(request.Id, cancellationToken);

        if (bank is null)
            return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);

        return Response.Success(new OutputModel
        {
            Id = bank.Id,
            Name = bank.Name,
        });
    }
}
