/*
 * Soft-removes a market and its customer, and disables the customer's account. It then publishes
 * one event for each, in account, customer, market order, and saves. Each event carries that
 * entity's own NextSequence value.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Markets.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.Delete;
public  class DeleteMarketCommandHandler(IUnitOfWork _unitOfWork,ICurrentUser _currentUser,IEventPublisher _eventPublisher) : ICommandHandler<DeleteMarketCommand>
{
    public async Task<Response> Handle(DeleteMarketCommand request, CancellationToken cancellationToken)
    {
        if(!_currentUser.HasPermission(EnumPermission.DeleteShip))return Response.Fail(ResponseState.Unacceptable);
        var market=await _unitOfWork.Markets.FindAsync(request.Id,true);
        // A market already flagged IsDeleted is reported as not found, so a second delete fails
        // instead of publishing the events again.
        if(market is null||market.IsDeleted)return Response.Fail(ResponseState.NotFound, Messages.MarketNotFound);

        // The account is disabled rather than removed, and its actor argument is left at default.
        market.Customer.Account.Disable(default);
        market.Customer.Remove(_currentUser.Id);
        market.Remove(_currentUser.Id);

        await _eventPublisher.PublishAsync(market.Customer.Account.ToDisabledDto(),market.Customer.Account.Id,market.Customer.Account.NextSequence(),cancellationToken);
        await _eventPublisher.PublishAsync(market.Customer.ToDeletedDto(),market.Customer.Id,market.Customer.NextSequence(),cancellationToken);
        await _eventPublisher.PublishAsync(market.ToDeletedDto(),market.Id,market.NextSequence(),cancellationToken);
        // Saving happens after publishing, as in the create and update handlers.
        await _unitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }
}
