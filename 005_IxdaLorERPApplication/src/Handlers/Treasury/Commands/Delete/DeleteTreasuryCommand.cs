/*
 * Deletes a treasury by disabling its ledger account and removing the treasury record. This
 * happens only after checking permission, that the treasury exists and that it is still available.
 * One event is published for the account and one for the treasury, each numbered with that
 * entity's next sequence, before the unit of work saves the changes.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Treasury.Commands.Delete;

public record DeleteTreasuryCommand(Guid Id) : ICommand;

public class DeleteTreasuryCommandHandler : ICommandHandler<DeleteTreasuryCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteTreasuryCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteTreasuryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteTreasury)) return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        var treasury = await _unitOfWork.Treasuries.FindAsync(request.Id, true);
        // An unknown id returns NotFound before any entity is modified.
        if (treasury == null) return Response.Fail(ResponseState.NotFound, Messages.TreasuryNotFound);
        // A treasury whose IsAvailable flag is false is refused with an in-use message, and
        // nothing is changed.
        if (!treasury.IsAvailable) return Response.Fail(ResponseState.Unacceptable, Messages.TreasuryInUse);

        // The account is disabled rather than removed. Both changes are applied before the events
        // are built from the entities.
        treasury.Account.Disable(default);
        treasury.Remove(_currentUser.Id);

        await _eventPublisher.PublishAsync(treasury.Account.ToDisabledDto(), treasury.Account.Id, treasury.Account.NextSequence(), cancellationToken);
        await _eventPublisher.PublishAsync(treasury.ToDeletedDto(), treasury.Id, treasury.NextSequence(), cancellationToken);

        await _unitOfWork.CompleteAsync();
        return Response.SuccessDelete();
    }
}
