/*
 * Creates a locker after checking the AddLocker permission and confirming that no locker already
 * has the requested name; a taken name yields Conflict. The new entity is added to the unit of
 * work, and a created event is published for its id with sequence 1. The entity's sequence is then
 * set to match, and only after that is CompleteAsync called to save. The mapped model is returned
 * as a created response.
 */
using IxdaLor.ERP.Application.Dtos.Send.Lockers.V1;
using IxdaLor.ERP.Core.Extensions.Lockers;

namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.Create;

using Locker = IxdaLor.ERP.Core.Entities.Lockers.Locker;
using LockerOutputModel = IxdaLor.ERP.Core.Models.Lockers.OutputModel;

public class CreateLockerCommandHandler : ICommandHandler<CreateLockerCommand, LockerOutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public CreateLockerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<LockerOutputModel>> Handle(CreateLockerCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddLocker))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        if (await _unitOfWork.Lockers.IsExistAsync(request.Input.Name))
        {
            return Response.Fail(
                ResponseState.Conflict,
                Messages.LockerExist
            );
        }

        // إنشاء الخزنة
        var locker = new Locker(request.Input.Name, _currentUser.Id);

        // الإضافة عبر الـ UnitOfWork
        await _unitOfWork.Lockers.AddAsync(locker);

        await _eventPublisher.PublishAsync(locker.ToCreatedDto(), locker.Id, 1L, cancellationToken);

        // Keeps the entity's sequence equal to the 1L given to the event just published.
        locker.SetSequence(1L);

        // حفظ التغييرات
        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(locker.ToModel());
    }
}
