/*
 * Creates an inventory after three checks. The caller must hold AddInventory, the name must be
 * unused, and the referenced department must exist. Each failed check returns a failure response
 * and nothing is written. The handler then builds the entity with the current user's id and adds
 * it. It publishes a Created event at sequence 1, sets the entity's sequence to match, and
 * commits, returning the mapped model as a created response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Departments;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.Create;
using Department = IxdaLor.ERP.Core.Domains.Departments.Department;
public class CreateInventoryCommandHandler : ICommandHandler<CreateInventoryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    public CreateInventoryCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(CreateInventoryCommand request, CancellationToken cancellationToken)
    {
        // A missing permission is reported as BadRequest, not as a separate forbidden state.
        if (!_currentUser.HasPermission(EnumPermission.AddInventory))
        {
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.DontHavePermission);
        }

        var input = request.Input;

        // Uniqueness is checked by name alone, because the new inventory has no id yet.
        if (await _unitOfWork.Inventory.IsExistAsync(input.Name))
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.InventoryExists);

        // جلب القسم المرتبط
        Department? department = await _unitOfWork.Departments.FindAsync(input.DepartmentId, false);
        if (department is null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.DepartmentNotFound);

        var inventory = new Core.Entities.Inventory(
            input.Name,
            input.PlaseId,
            input.Area,
            input.RentValue,
            input.StartDate,
            department,
            _currentUser.Id);

        await _unitOfWork.Inventory.AddAsync(inventory);

        // The hard-coded sequence 1 here must match SetSequence(1) below. Later updates and
        // deletes number their events from the stored sequence through NextSequence.
        await _eventPublisher.PublishAsync(inventory.ToCreatedDto(), inventory.Id, 1, cancellationToken);

        // Set sequence before saving (Created event is sequence 1)
        inventory.SetSequence(1);

        // The inventory and its sequence are saved together in this single commit.
        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(inventory.ToModel());
    }
}
