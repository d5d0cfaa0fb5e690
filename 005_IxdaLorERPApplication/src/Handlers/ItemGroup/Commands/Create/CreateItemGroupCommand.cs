/*
 * Creates an item group from the input's name, size level and quantity, after checking the
 * AddItemGroup permission. It adds the entity through the unit of work and publishes its created
 * event with sequence 1. It then sets the entity's sequence to 1 to match that event, commits with
 * a single CompleteAsync, and returns the new group mapped to OutputModel.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.ItemGroups.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.ItemGroups;
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Domains.Settings;
using System.Text.Json;

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Commands.Create
{
    public record CreateItemGroupCommand(InputModel Input) : ICommand<OutputModel>;
    
    public class CreateItemGroupCommandHandler : ICommandHandler<CreateItemGroupCommand, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public CreateItemGroupCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response<OutputModel>> Handle(CreateItemGroupCommand request, CancellationToken cancellationToken)
        {
            // The permission check runs before anything is read or written, so a caller without
            // permission changes nothing.
            if (!_currentUser.HasPermission(EnumPermission.AddItemGroup))
                return Core.Shared.Response.Fail<OutputModel>(ResponseState.Unauthorized, Messages.DontHavePermission);

            var input = request.Input;
            var itemGroup = new Core.Entities.ItemGroups.ItemGroup(
                input.Name, input.Sizelevel, input.Quantity);

            await _unitOfWork.ItemGroups.AddAsync(itemGroup);
            await _eventPublisher.PublishAsync(
                itemGroup.ToCreatedDto(),
                itemGroup.Id,
                sequence: 1,
                cancellationToken
            );

            // Keeps the stored sequence in step with the event just published, so the next update
            // or delete publishes the following number.
            itemGroup.SetSequence(1);

            await _unitOfWork.CompleteAsync();

            return Core.Shared.Response.SuccessCreate(itemGroup.ToModel());
        }
    }
}
