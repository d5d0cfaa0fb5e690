/*
 * Edits a category's name and parent after a permission check, choosing the parent lookup by the
 * requested level. Level one clears the parent, and level two requires ParentId to exist. The
 * third level requires both ParentId and GrindParentId to exist and passes only the parent to
 * Modify. An Updated event carrying the old name and a level-tagged old label is published at the
 * next sequence, and then the unit of work is committed.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Categories.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Category.Commands.Update;

public class UpdateCategoryCommandHandler : ICommandHandler<UpdateCategoryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateCategoryCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(UpdateCategoryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditCategory))
        {
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        EditModel model = request.Input;


        Core.Entities.ItemComponent.Category? category = await _unitOfWork.Category.FindAsync(request.Id);

        if (category == null)
        {
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);
        }

        string oldName = category.Name;
        // The old label starts as the current name and gets the tag of the level named in the
        // request, not of the category's stored level. For example, "Tools" edited as level two
        // becomes "Tools ( الفئة الثانية ) ".
        string AuditOldName = category.Name;

        if (model.CategoryLevel == Core.Models.Enum.CategoryLevel.levelOne)
        {
            AuditOldName = AuditOldName + " ( الفئة الاولي ) ";
            // Passing null as the parent makes this a level-one category, whatever its parent was
            // before.
            category.Modify(model.Name, null, _currentUser.Id);
        }
        else if (model.CategoryLevel == Core.Models.Enum.CategoryLevel.SecondLevel)
        {
            // ParentId must have a value here; a null throws at .Value before any failure response
            // can be returned.
            Core.Entities.ItemComponent.Category? parent = await _unitOfWork.Category.FindAsync(model.ParentId!.Value);
            if (parent == null)
            {
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);
            }
            AuditOldName = AuditOldName + " ( الفئة الثانية ) ";
            category.Modify(model.Name, parent, _currentUser.Id);

        }
        else
        {
            Core.Entities.ItemComponent.Category? parent = await _unitOfWork.Category.FindAsync(model.ParentId!.Value);
            if (parent == null)
            {
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);
            }
            // GrindParentId is also required for this level and must name an existing category, or
            // the edit is refused with NotFound.
            var grindParent  = await _unitOfWork.Category.FindAsync(model.GrindParentId!.Value);
            if (grindParent == null)
            {
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CategoryNotFound);
            }
            AuditOldName = AuditOldName + " ( الفئة الثالثة ) ";
            category.Modify(model.Name, parent, _currentUser.Id);

        }

        // The old name is captured before Modify, so the event keeps the pre-edit name next to the
        // new one.
        var updatedDto = category.ToUpdatedDto(oldName);
        updatedDto.AuditOldLabel = AuditOldName;

        // The event is published before the commit, so it has already been handed to the publisher
        // when the save below runs.
        await _eventPublisher.PublishAsync(updatedDto, category.Id, category.NextSequence(), cancellationToken);

        // Concurrency failures and other database update failures both become a Conflict response
        // with the CategoryNotFound message. Any other exception propagates.
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
        {
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.CategoryNotFound);
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateException)
        {
            // Handle other database update errors
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.CategoryNotFound);
        }

        return Response.SuccessEdit(category.ToModel());
    }
}
