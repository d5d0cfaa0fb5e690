/*
 * Removes a group after permission, existence, name and membership checks, then publishes a
 * deleted event and saves. Each check returns a failure response before Remove is called, so a
 * refused request leaves the group unchanged.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Groups.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Group.Commands.Delete;

public record DeleteGroupCommand(Guid Id) : ICommand;

public class DeleteGroupCommandHandler : ICommandHandler<DeleteGroupCommand>
{

    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteGroupCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteGroupCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteGroup))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        // A group already flagged IsDeleted is treated like one that does not exist, so a repeated
        // delete returns NotFound.
        var data = await _unitOfWork.Groups.FindAsync(request.Id, true);
        if (data is null || data.IsDeleted)
            return Response.Fail(ResponseState.NotFound, Messages.GroupNotFound);

        // A group whose name equals this hard-coded literal cannot be deleted; the update handler
        // refuses it with the same test.
        if (data.Name == "مجموعة النظام")
            return Response.Fail(ResponseState.BadRequest, Messages.CannotMakeProccessOnSystemGroup);

        // A group still assigned to users is refused, so Remove runs only for groups with no
        // users.
        if (await _unitOfWork.Groups.HasUsresAsync(request.Id))
            return Response.Fail(ResponseState.BadRequest, Messages.GroupHasUsers);

        data.Remove();

        await _eventPublisher.PublishAsync(data.ToDeletedDto(), data.Id, data.NextSequence(), cancellationToken);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
