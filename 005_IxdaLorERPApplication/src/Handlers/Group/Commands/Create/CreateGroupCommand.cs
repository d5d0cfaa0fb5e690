/*
 * Creates a group with a set of permissions, publishes a created event for it and saves it. The
 * steps run in order: permission check, name uniqueness check, permission lookup by name, entity
 * construction, repository add, event publish, sequence set to 1, then a single CompleteAsync that
 * commits the change. A failed check returns before anything is added.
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

namespace IxdaLor.ERP.Application.Handlers.Group.Commands.Create;

public record CreateGroupCommand(InputModel Input) : ICommand<OutputModel>;

public class CreateGroupCommandHandler : ICommandHandler<CreateGroupCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public CreateGroupCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(CreateGroupCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddGroup))
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);

        if (await _unitOfWork.Groups.IsExistAsync(request.Input.Name))
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.GroupExist);

        // Each permission the lookup returns becomes one GroupPermission attached to the new
        // group.
        var permissions = (await _unitOfWork.Permissions.SearechByNamesAsync(request.Input.PermissionNames))
            .Select(p => new GroupPermission(p))
            .ToList();

        var data = new Core.Entities.Group(request.Input.Name, permissions);

        await _unitOfWork.Groups.AddAsync(data);

        // The event carries sequence 1 for a newly created group, and SetSequence(1) stores the
        // same number on the entity before CompleteAsync saves it.
        await _eventPublisher.PublishAsync(data.ToCreatedDto(), data.Id, 1, cancellationToken);
        data.SetSequence(1);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(data.ToModel());
    }
}
