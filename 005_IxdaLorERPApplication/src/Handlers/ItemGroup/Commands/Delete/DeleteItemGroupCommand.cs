/*
 * Deletes an item group by id. It checks the DeleteItemGroup permission and returns NotFound when
 * no group has that id. Otherwise it marks the group removed, publishes a deleted event with the
 * group's next sequence, and commits once.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Domains.Settings;
using System.Text.Json;
using IxdaLor.ERP.Core.Entities.Outbox;

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Delete
{
    public record DeleteItemGroupCommand(Guid Id) : ICommand;
    
    public class DeleteItemGroupCommandHandler : ICommandHandler<DeleteItemGroupCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public DeleteItemGroupCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response> Handle(DeleteItemGroupCommand request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.DeleteItemGroup))
                return Core.Shared.Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

            var itemGroup = await _unitOfWork.ItemGroups.FindAsync(request.Id);
            if (itemGroup == null)
                return Core.Shared.Response.Fail(ResponseState.NotFound, Messages.itemGroupnotfound);

            // The entity object is still in memory after removal, so its id and sequence can still
            // be read for the event below.
            await _unitOfWork.ItemGroups.RemoveAsync(itemGroup);

            await _eventPublisher.PublishAsync(
                itemGroup.ToDeletedDto(),
                itemGroup.Id,
                itemGroup.NextSequence(),
                cancellationToken
            );

            // A single commit applies the removal; nothing is saved if the handler returns early.
            await _unitOfWork.CompleteAsync();
            return Core.Shared.Response.SuccessDelete();
        }
    }
}
