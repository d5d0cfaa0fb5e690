/*
 * Creates a fast menu from the input name after checking the add permission, returning Forbidden
 * when it is missing. The new menu is added to the unit of work and a created event is published
 * for it at sequence 1. Its own sequence is then set to match, and the changes are saved before
 * the menu is returned as its output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Create;

public class CreateFastMenuCommandHandler : ICommandHandler<CreateFastMenuCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public CreateFastMenuCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(CreateFastMenuCommand request, CancellationToken cancellationToken)
    {
        var AllowQuery = _currentUser.HasPermission(EnumPermission.AddFastMenu);

        if (!AllowQuery)
        {
            return Response.Fail(state: ResponseState.Forbidden, message: Messages.DontHavePermission);
        }

        Core.Entities.FastMenus.FastMenu fastMenu = new(request.Input.Name);

        await _unitOfWork.FastMenu.AddAsync(fastMenu);

        // نشر الحدث + تعيين رقم التسلسل
        await _eventPublisher.PublishAsync(fastMenu.ToCreatedDto(), fastMenu.Id, 1, cancellationToken);
        // Keeps the stored sequence equal to the 1 just published, the same starting value the
        // backfill handler gives menus that lack events.
        fastMenu.SetSequence(1);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(fastMenu.ToModel());
    }
}
