/*
 * Handles currency deletion in a fixed order: permission check, lookup, a guard against currencies
 * that still have items, then marking the entity removed. A deleted-event is published, then the
 * unit of work is saved. Every failure returns a Response with a ResponseState rather than
 * throwing, and nothing is changed before the last guard passes.
 */
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Currencies.V1;
using IxdaLor.ERP.Application.IRepositories;
 

namespace IxdaLor.ERP.Application.Handlers.Currency.Commands.Delete;

public class DeleteCurrencyCommandHandler : ICommandHandler<DeleteCurrencyCommand>
{
    
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    public DeleteCurrencyCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteCurrencyCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteCurrecy))
        {
            return Response.Fail(ResponseState.Forbidden);
        }
        var currency = await _unitOfWork.Currencies.FindAsync(request.Id, false);
        // A currency already flagged IsDeleted is reported as NotFound, the same as a missing one.
        if (currency is null || currency.IsDeleted)
        {
            return Response.Fail(ResponseState.NotFound,Messages.CurrencyNotFound);
        }

        // Deletion is refused with BadRequest while HasItemAsync reports items linked to this
        // currency.
        if (await _unitOfWork.Currencies.HasItemAsync(request.Id))
        {
            return Response.Fail(ResponseState.BadRequest,Messages.CurrenciesHasItem);
        }
       


        // The current user's id is passed to Remove before the event is built from the entity.
        currency.Remove(_currentUser.Id);

        await _eventPublisher.PublishAsync(
            currency.ToDeletedDto(),
            currency.Id,
            currency.NextSequence(),
            cancellationToken);

        // This save runs after the event publish, so the entity changes persist only if
        // PublishAsync completes without throwing.
        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
