/*
 * Deletes an inventory when the caller holds DeleteInventory, the inventory exists, it holds no
 * items and it is not referenced by purchase actions. The checks run in that order, and the first
 * one that fails returns its response. The inventory is then removed, and a Deleted event is
 * published at the entity's next sequence before the commit.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Inventories.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.Delete;
public class DeleteInventoryCommandHandler : ICommandHandler<DeleteInventoryCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteInventoryCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteInventoryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteInventory))
        {
            return Response.Fail(ResponseState.BadRequest, Messages.DontHavePermission);
        }

        var inventory = await _unitOfWork.Inventory.FindAsync(request.Id, true);

        if (inventory is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);
        }

        // check has Item
        var hasItem = await _unitOfWork.Inventory.HasItemAsync(request.Id);

        // An inventory that still holds items cannot be deleted. This check returns Conflict
        // before the purchase check runs.
        if (hasItem)
            return Response.Fail(ResponseState.Conflict, Messages.InventoryHasItem);


        // check Used In Purchase actions
        var isUsed = await _unitOfWork.Inventory.IsInvokInPurchaseAsync(request.Id);

        // Use in purchase actions also blocks deletion with Conflict.
        if (isUsed)
            return Response.Fail(ResponseState.Conflict, Messages.InventoryInvokInPurchase);

        await _unitOfWork.Inventory.RemoveAsync(inventory);

        // The in-memory entity is still read after RemoveAsync to build the Deleted payload.
        // NextSequence continues the numbering that began at 1 on creation.
        await _eventPublisher.PublishAsync(inventory.ToDeletedDto(), inventory.Id, inventory.NextSequence(), cancellationToken);

        // The removal is saved only in this commit, after the event has been published.
        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
