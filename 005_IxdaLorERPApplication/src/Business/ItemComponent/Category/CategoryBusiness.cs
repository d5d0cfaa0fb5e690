/*
 * Serves the category operations of the item component: listing the three category levels,
 * creating, editing and deleting a category, listing child categories and loading one category
 * with the lists around it. Each public method first asks CategoryValidation whether the call is
 * allowed, returning the validator's own Response when it is not. It then works through
 * UnitOfWork.Category, and every change also writes an audit DTO through PersistAsync before
 * UnitOfWork.CompleteAsync commits. The current user's id, read once in the constructor, is
 * stamped on every created, modified or removed entity.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Categories.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.Item;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Business.ItemComponent.Category;

public class CategoryBusiness : Business
{
    /// <summary>
    /// Built from the same parameters as the base class; when IsCorrectAsync returns false, its
    /// Response property holds the failure that the caller hands straight back.
    /// </summary>
    private readonly CategoryValidation _validation;
    /// <summary>
    /// Read once from CurrentUser, so every operation of this instance is attributed to the same
    /// user.
    /// </summary>
    private readonly Guid _userId;
    public CategoryBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new CategoryValidation(parameters);
        _userId = parameters.CurrentUser.Id;
    }


    /// <summary>
    /// Runs three separate queries, one per level. Levels one and two go into the result both as
    /// output models and as key/value lists, and level three only as output models.
    /// </summary>
    public async Task<Response<PreloadModel>> IndexAsync()
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem, false))
        {
            return _validation.Response;
        }
        var Firstcategory = await UnitOfWork.Category.GetAllAsync(Core.Models.Enum.CategoryLevel.levelOne, AsCategory.Model);
        var Secondcategory = await UnitOfWork.Category.GetAllAsync(Core.Models.Enum.CategoryLevel.SecondLevel, AsCategory.Model);
        var Thirdcategory = await UnitOfWork.Category.GetAllAsync(Core.Models.Enum.CategoryLevel.Thirdlevel, AsCategory.Model);
        return Response.Success
        (
            new PreloadModel
            {
                FirstCategores = AsCategory.ToOutputModel(Firstcategory),
                ScondCategores = AsCategory.ToOutputModel(Secondcategory),
                categories = AsCategory.ToListKeyPair(Firstcategory),
                ThirdCategores = AsCategory.ToOutputModel(Thirdcategory),
                Secondcategories = AsCategory.ToListKeyPair(Secondcategory)
            }
        );
    }


    /// <summary>
    /// Level one is created with no parent, and any other level is attached to the category named
    /// by ParentId. Both paths write a created audit event with sequence 1 and set the entity's own
    /// sequence to 1 before committing.
    /// </summary>
    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddItem))
        {
            return _validation.Response;
        }


        Core.Entities.ItemComponent.Category categore;


        if (model.CategoryLevel == Core.Models.Enum.CategoryLevel.levelOne)
        {
            // A null parent marks this as a top-level category.
            categore = new Core.Entities.ItemComponent.Category(model.Name, null, _userId);
            await UnitOfWork.Category.AddAsync(categore);
            {
                // The audit label joins the category name with a level suffix, so audit entries
                // show which level was touched.
                var d = categore.ToCreatedDto();
                d.AuditLabel = $"{categore.Name} ( الفئة الاولى ) ";
                // Sequence 1 is used because this is the first event for the new entity, matching
                // SetSequence(1) below.
                await d.PersistAsync(categore.Id, 1, CurrentUser, UnitOfWork);
            }
            categore.SetSequence(1);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(categore.ToModel());
        }
        {
            // Reached for every level except level one. The parent must already exist, and nothing
            // is added when it is missing.
            var parentCategory = await UnitOfWork.Category.FindAsync(model.ParentId.Value);
            if (parentCategory is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

            }
            categore = new Core.Entities.ItemComponent.Category(model.Name, parentCategory, _userId);
        }
        // The category is added only after the parent lookup succeeded, so a missing parent leaves
        // the unit of work untouched.
        await UnitOfWork.Category.AddAsync(categore);
        {
            var d = categore.ToCreatedDto();
            d.AuditLabel = $"{categore.Name} ( الفئة الثانية ) ";
            await d.PersistAsync(categore.Id, 1, CurrentUser, UnitOfWork);
        }
        categore.SetSequence(1);
        await UnitOfWork.CompleteAsync();
        return Response.SuccessCreate(categore.OutputModel());
    }


    /// <summary>
    /// Branches on the requested level. Each branch reloads the category by id and, beyond level
    /// one, checks that the referenced parent rows exist before calling Modify.
    /// </summary>
    public async Task<Response<OutputModel>> EditAsync(Guid id, EditModel model)
    {
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditItem))
        {
            return _validation.Response;
        }
        Core.Entities.ItemComponent.Category? category = null;
        // oldName is built before Modify so that it holds the name as it was before the edit, for
        // the audit record.
        var oldName = "";
        if (model.CategoryLevel == Core.Models.Enum.CategoryLevel.levelOne)
        {
            category = await UnitOfWork.Category.FindAsync(id);
            if (category is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.ItemNotFound);

            }
            oldName = $"{category.Name} ( الفئة الاولي ) ";
            // Passing a null parent keeps or moves the category to the top level.
            category.Modify(model.Name, null, _userId);
        }
        else
        if (model.CategoryLevel == Core.Models.Enum.CategoryLevel.SecondLevel)
        {
            category = await UnitOfWork.Category.FindAsync(id);
            if (category is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

            }
            var parentcategory = await UnitOfWork.Category.FindAsync(model.ParentId.Value);
            if (parentcategory is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

            }

            oldName = $"{category.Name} ( الفئة الثانية ) ";
            category.Modify(model.Name, parentcategory, _userId);

        }
        else
       if (model.CategoryLevel == Core.Models.Enum.CategoryLevel.Thirdlevel)
        {
            category = await UnitOfWork.Category.FindAsync(id);
            if (category is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

            }
            var pcategory = await UnitOfWork.Category.FindAsync(model.ParentId.Value);
            if (pcategory is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

            }
            // The third level also requires GrindParentId to resolve to an existing category,
            // although only the direct parent is passed to Modify.
            var grinParentcategory = await UnitOfWork.Category.FindAsync(model.GrindParentId.Value);
            if (grinParentcategory is null)
            {
                return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

            }
            oldName = $"{category.Name} ( الفئة الثالثة ) ";
            category.Modify(model.Name, pcategory, _userId);

        }
        {
            // NextSequence gives the update event the next number after the events already
            // recorded for this category.
            var d = category.ToUpdatedDto(oldName);
            d.AuditOldLabel = oldName;
            await d.PersistAsync(category.Id, category.NextSequence(), CurrentUser, UnitOfWork);
        }
        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit(category.ToModel());
    }

    public async Task<Response<OutputModel>> DeleteAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.DeleteItem, false))
        {
            return _validation.Response;
        }
        // The three fixed ids are refused with Conflict before any lookup, so these categories
        // can't be deleted even when they exist.
        if (id == new Guid("0dc0841c-96f4-488e-956c-08d86ef29810") ||
            id == new Guid("0dc0841c-66f4-488e-956c-08d86ef29855") ||
            id == new Guid("0dc0841c-21f4-488e-956c-08d86ef29889"))
        {
            return Response.Fail(ResponseState.Conflict, Messages.CannotRemoveBaseCategory);
        }
        // The categories and Items collections of the loaded category are inspected next to decide
        // whether removal is allowed.
        var category = await UnitOfWork.Category.FindAsync(id, true);
        if (category is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);
        }
        // A category that still has child categories or items is refused, so deletion only ever
        // removes leaves.
        if(category.categories.Count > 0 || category.Items.Count > 0)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CategoryHaveChiledren);
        }
        // Remove is applied to the entity first, then the deleted event is written with the next
        // sequence, and both are committed by the one CompleteAsync.
        category.Remove(_userId);
        await category.ToDeletedDto().PersistAsync(category.Id, category.NextSequence(), CurrentUser, UnitOfWork);
        await UnitOfWork.CompleteAsync();
        return Response.SuccessDelete(category.ToModel());
    }

    /// <summary>
    /// The id is passed to the repository unchanged, including null, and the children come back as
    /// key/value pairs.
    /// </summary>
    public async Task<Response<List<KeyValuePair>>> GetChildCategoryAsync(Guid? id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem, false))
        {
            return _validation.Response;
        }
        return Response.Success(
            (
                await UnitOfWork.Category.GetChildCategoryAsync(id)
            ).ToListKeyPair());
    }
    /// <summary>
    /// Builds the same level lists as IndexAsync and adds the requested category's name, id and
    /// output model, returning them through SuccessCreate.
    /// </summary>
    public async Task<Response<PreloadModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewItem, false))
        {
            return _validation.Response;
        }
        // The existence check comes before the three level queries, so an unknown id returns
        // NotFound without loading the lists.
        var category = await UnitOfWork.Category.FindAsync(id);
        if (category is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.CategoryNotFound);

        }
        var Firstcategory = await UnitOfWork.Category.GetAllAsync(Core.Models.Enum.CategoryLevel.levelOne, AsCategory.Model);
        var Secondcategory = await UnitOfWork.Category.GetAllAsync(Core.Models.Enum.CategoryLevel.SecondLevel, AsCategory.Model);
        var Thirdcategory = await UnitOfWork.Category.GetAllAsync(Core.Models.Enum.CategoryLevel.Thirdlevel, AsCategory.Model);
        var preload = new PreloadModel
        {
            FirstCategores = AsCategory.ToOutputModel(Firstcategory),
            ScondCategores = AsCategory.ToOutputModel(Secondcategory),
            ThirdCategores = AsCategory.ToOutputModel(Thirdcategory),
            categories = AsCategory.ToListKeyPair(Firstcategory),
            Secondcategories = AsCategory.ToListKeyPair(Secondcategory)
        };
        preload.Name = category.Name;
        preload.Id = category.Id;
        preload.Categores = category.OutputModel();
        return Response.SuccessCreate(
            preload
            );
    }
}
