/*
 * Renames a group, replaces its permissions, publishes an updated event that carries the previous
 * name, and saves, returning the group as a KeyValuePair. It runs the same permission, not-found
 * and hard-coded-name checks as the delete handler before changing anything. Save failures from
 * Entity Framework Core are returned as Conflict responses instead of propagating.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Groups.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Group;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Group.Commands.Update;

public record UpdateGroupCommand(Guid Id, InputModel Input) : ICommand<Core.Shared.KeyValuePair>;

public class UpdateGroupCommandHandler : ICommandHandler<UpdateGroupCommand, Core.Shared.KeyValuePair>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateGroupCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<Core.Shared.KeyValuePair>> Handle(UpdateGroupCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditGroup))
            return Response.Fail<Core.Shared.KeyValuePair>(ResponseState.Forbidden, Messages.DontHavePermission);

        var data = await _unitOfWork.Groups.FindAsync(request.Id, true);
        if (data is null || data.IsDeleted)
            return Response.Fail<Core.Shared.KeyValuePair>(ResponseState.NotFound, Messages.GroupNotFound);

        if (data.Name == "مجموعة النظام")
            return Response.Fail<Core.Shared.KeyValuePair>(ResponseState.BadRequest, Messages.CannotMakeProccessOnSystemGroup);

        // Unlike the create handler's check, this lookup is given the group's own id along with
        // the new name.
        if (await _unitOfWork.Groups.IsExistAsync(request.Id, request.Input.Name))
            return Response.Fail<Core.Shared.KeyValuePair>(ResponseState.BadRequest, Messages.GroupExist);

        var permissions = (await _unitOfWork.Permissions.SearechByNamesAsync(request.Input.PermissionNames))
            .Select(p => new GroupPermission(p)).ToList();

        // The name is captured before Modify overwrites it, so the updated event can carry both
        // the old and the new name.
        var oldName = data.Name;
        data.Modify(request.Input.Name, permissions);

        // PublishAsync is awaited before CompleteAsync runs, so it has already been called by the
        // time the save below succeeds or fails.
        await _eventPublisher.PublishAsync(data.ToUpdatedDto(oldName), data.Id, data.NextSequence(), cancellationToken);

        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
        {
            return Response.Fail<Core.Shared.KeyValuePair>(ResponseState.Conflict, Messages.GroupNotFound);
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateException)
        {
            return Response.Fail<Core.Shared.KeyValuePair>(ResponseState.Conflict, Messages.GroupNotFound);
        }
        return Response.SuccessEdit(data.ToKeyValuePair());
    }
}
