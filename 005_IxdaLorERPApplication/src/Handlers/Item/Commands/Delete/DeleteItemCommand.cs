/*
 * Deletes an item after checking the caller's delete permission. Whether the item is marked
 * deleted or removed outright depends on whether it has any recorded movements. An item-deleted
 * event is published before the unit of work commits, and the item's image bytes are returned to
 * the caller.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Dtos.Send.Items.V2;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;

namespace IxdaLor.ERP.Application.Handlers.Item.Commands.Delete;

public record DeleteItemCommand(Guid Id) : ICommand<byte[]>;

public class DeleteItemCommandHandler : ICommandHandler<DeleteItemCommand, byte[]>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    private readonly ILogger<DeleteItemCommandHandler> _logger;

    public DeleteItemCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher,
        ILogger<DeleteItemCommandHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
        _logger = logger;
    }

    public async Task<Response<byte[]>> Handle(DeleteItemCommand request, CancellationToken cancellationToken)
    {
        // The permission check runs before any database read, so an unauthorized caller gets no
        // hint about whether the id exists.
        if (!_currentUser.HasPermission(Core.EnumPermission.DeleteItem))
        {
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
        }

        var item = await _unitOfWork.Item.FindAsync(request.Id, true);

        if (item is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);
        }
        
        // An item with any recorded movement is kept and only marked through item.Delete(). An
        // item with none is removed from the repository.
        var hasMovement = await _unitOfWork.ItemMovements.IsItemHasMovementAsync(item.Id);
        if (hasMovement)
        {
            item.Delete();
        }
        else
        {
            await _unitOfWork.Item.RemoveAsync(item);
        }

        // Publishing happens before CompleteAsync, so if the commit throws, the event call has
        // already been made. NextSequence supplies the sequence value sent with the event.
        await _eventPublisher.PublishAsync(item.ToDeletedDto(), item.Id, item.NextSequence(), cancellationToken);

        await _unitOfWork.CompleteAsync();
        
        // The image is read from the in-memory entity, so it is still available after the item is
        // removed.
        return Response.SuccessDelete(item.Image);
    }
}
