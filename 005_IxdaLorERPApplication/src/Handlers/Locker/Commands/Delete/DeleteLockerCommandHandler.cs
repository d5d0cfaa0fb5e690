/*
 * Deletes a locker in guarded steps: first the DeleteLocker permission, then existence (NotFound),
 * then a HasItemAsync check that refuses with Conflict while the locker still holds items. Only
 * after these checks does it remove the entity, publish a deleted event and save.
 */
using IxdaLor.ERP.Application.Dtos.Send.Lockers.V1;

namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.Delete;

public class DeleteLockerCommandHandler : ICommandHandler<DeleteLockerCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteLockerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteLockerCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteLocker))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        var locker = await _unitOfWork.Lockers.FindAsync(request.Id, true);

        if (locker is null)
            return Response.Fail(ResponseState.NotFound, Messages.Lockernotfound);

        // التحقق مما إذا كانت الخزنة تحتوي على عناصر
        if (await _unitOfWork.Lockers.HasItemAsync(request.Id))
            return Response.Fail(ResponseState.Conflict, Messages.LockerHasItem);

        await _unitOfWork.Lockers.RemoveAsync(locker);

        // The event sequence comes from NextSequence on the loaded entity. CompleteAsync runs only
        // after both the removal and the publish.
        await _eventPublisher.PublishAsync(locker.ToDeletedDto(), locker.Id, locker.NextSequence(), cancellationToken);

        // حفظ التغييرات
        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
