/*
 * Edits an existing inventory. The caller must hold EditInventory, the inventory must exist, the
 * new name must not clash under the id-aware check, and the department must exist. The old name is
 * captured before Modify overwrites the fields, so the Updated event can carry both names. The
 * event is published at the next sequence, and then the commit runs. Any EF Core save error is
 * returned as Unavailable instead of being thrown.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.Update;

public class UpdateInventoryCommandHandler : ICommandHandler<UpdateInventoryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateInventoryCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(UpdateInventoryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditInventory))
        {
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.DontHavePermission);
        }

        var inventory = await _unitOfWork.Inventory.FindAsync(request.Id, true);

        if (inventory is null)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.InventoryNotFound);
        }

        var input = request.Input;

        // التحقق من عدم وجود مخزن بنفس الاسم
        if (await _unitOfWork.Inventory.IsExistAsync(request.Id, input.Name))
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.InventoryExists);

        // جلب القسم المرتبط
        var department = await _unitOfWork.Departments.FindAsync(input.DepartmentId, false);
        if (department is null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.DepartmentNotFound);

        // This value must be read before Modify, which replaces Name.
        var oldName = inventory.Name;

        inventory.Modify(
            input.Name,
            input.PlaseId,
            input.Area,
            input.RentValue,
            input.StartDate,
            department,
            _currentUser.Id
        );

        // The event is published before the save, so a failed commit below still follows this
        // publish call.
        await _eventPublisher.PublishAsync(inventory.ToUpdatedDto(oldName), inventory.Id, inventory.NextSequence(), cancellationToken);

        try
        {
            // DbUpdateConcurrencyException derives from DbUpdateException, so its catch must stay
            // first. Both cases return the same Unavailable response with the InventoryNotFound
            // message.
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail<OutputModel>(ResponseState.Unavailable, Messages.InventoryNotFound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail<OutputModel>(ResponseState.Unavailable, Messages.InventoryNotFound);
        }

        return Response.SuccessEdit(inventory.ToModel());
    }
}
