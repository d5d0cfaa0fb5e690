/*
 * Deletes a fast menu for the current user. It checks the delete permission, loads the entity by
 * id through the unit of work, stages its removal, publishes a deleted event, then commits. Each
 * early exit returns a failed Response before any data is touched, and the success path returns
 * the delete success response.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.FastMenus.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FastMenu.Commands.Delete;

public class DeleteFastMenuCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher) : ICommandHandler<DeleteFastMenuCommand>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;

    public async Task<Response> Handle(DeleteFastMenuCommand request, CancellationToken cancellationToken)
    {
        // The permission check comes first, so a caller without delete rights learns nothing about
        // whether the id exists.
        if (!_currentUser.HasPermission(EnumPermission.DeleteFastMenu))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var fastMenu = await _unitOfWork.FastMenu.FindAsync(request.Id, false);
        if (fastMenu == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.FastMenunotfound);
        }

        await _unitOfWork.FastMenu.RemoveAsync(fastMenu);

        // The event takes the deleted DTO, the entity id and the entity's NextSequence value, all
        // read from the instance loaded above.
        await _eventPublisher.PublishAsync(fastMenu.ToDeletedDto(), fastMenu.Id, fastMenu.NextSequence(), cancellationToken);

        // The commit runs last, after removal and publishing. If PublishAsync throws, this line is
        // not reached and nothing is committed here.
        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
