/*
 * Removes a category after a permission check. It refuses three fixed base-category ids, an
 * unknown id, and any category that still has non-deleted child categories or any items. On
 * success it marks the entity removed by the current user, publishes a Deleted event at the
 * entity's next sequence, and commits through the unit of work.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Categories.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Category.Commands.Delete;

public record DeleteCategoryCommand(Guid Id) : ICommand<OutputModel>;

public class DeleteCategoryCommandHandler : ICommandHandler<DeleteCategoryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteCategoryCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(DeleteCategoryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteCategory))
        {
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);
        }
        // These three fixed ids are rejected before any lookup, whatever their state.
        if (request.Id == Guid.Parse("0dc0841c-96f4-488e-956c-08d86ef29810") || request.Id == Guid.Parse("0dc0841c-66f4-488e-956c-08d86ef29855") || request.Id == Guid.Parse("0dc0841c-21f4-488e-956c-08d86ef29889"))
        {
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.CannotRemoveBaseCategory);
        }

        var category = await _unitOfWork.Category.FindAsync(request.Id, true);

        if (category == null)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);
        }

        // Deleted child categories do not block removal, but any item in Items does. This failure
        // is returned with the NotFound state.
        if (category.categories.Any(c=>c.IsDeleted == false) || category.Items.Count > 0)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryHaveChiledren);
        }

        category.Remove(_currentUser.Id);
        // The event is published before CompleteAsync, with its sequence taken from the entity
        // after Remove has run.
        await _eventPublisher.PublishAsync(category.ToDeletedDto(), category.Id, category.NextSequence(), cancellationToken);
        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete(category.ToModel());
    }
}
