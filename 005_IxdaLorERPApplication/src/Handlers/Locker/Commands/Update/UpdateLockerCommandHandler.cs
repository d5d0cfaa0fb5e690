/*
 * Handles a locker rename request and returns the locker as a key-value pair. The handler checks
 * permission, loads the locker, and stops early when nothing would change. It also stops when
 * another locker already holds the name. It then applies the change, queues an updated event
 * carrying the old name, and saves through the unit of work. Save failures come back as conflict
 * responses rather than exceptions, so callers only ever see a Response.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Lockers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Lockers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.Update;

public class UpdateLockerCommandHandler : ICommandHandler<UpdateLockerCommand, KeyValuePair>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateLockerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    /// <summary>
    /// Each check runs in turn, and any failed check returns before the locker is modified. A
    /// response that ends early therefore never reaches CompleteAsync.
    /// </summary>
    public async Task<Response<KeyValuePair>> Handle(UpdateLockerCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddLocker))
            return Response.Fail<KeyValuePair>(ResponseState.BadRequest, Messages.DontHavePermission);

        var locker = await _unitOfWork.Lockers.FindAsync(request.Id, true);
        if (locker == null)
            return Response.Fail<KeyValuePair>(ResponseState.NotFound, Messages.Lockernotfound);

        // The comparison is ordinal, so "Locker A" against "Locker A" returns success without a
        // save or an event. "Locker A" against "locker a" differs and goes on to the duplicate
        // check.
        if (string.Equals(locker.Name, request.Input.Name, StringComparison.Ordinal))
            return Response.SuccessEdit(locker.ToKeyValuePair());

        if (await _unitOfWork.Lockers.IsExistAsync(request.Id, request.Input.Name))
            return Response.Fail<KeyValuePair>(ResponseState.Conflict, Messages.LockerExist);

        // The name is read before Modify overwrites it, because ToUpdatedDto needs the previous
        // value for the event.
        var oldName = locker.Name;
        locker.Modify(request.Input.Name, _currentUser.Id);

        // The event is published before CompleteAsync runs, so publishing happens even when the
        // save below then fails.
        await _eventPublisher.PublishAsync(locker.ToUpdatedDto(oldName), locker.Id, locker.NextSequence(), cancellationToken);

        // Both concurrency and general update failures are caught and turned into a Conflict
        // response, so no database exception leaves this method.
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail<KeyValuePair>(ResponseState.Conflict, Messages.Lockernotfound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail<KeyValuePair>(ResponseState.Conflict, Messages.Lockernotfound);
        }

        return Response.SuccessEdit(locker.ToKeyValuePair());
    }
}
