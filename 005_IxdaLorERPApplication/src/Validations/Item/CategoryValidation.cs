/*
 * Checks category create and edit requests before they are saved, returning true only when each
 * step passes and otherwise leaving the failure in Response. Both public overloads run in the same
 * order: the inherited permission check, then level-dependent field rules fed into Validator, then
 * a name-clash lookup through the unit of work. A failed step ends the chain, so the database
 * lookup only runs for requests whose fields already passed.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.Item
{
    public class CategoryValidation : BaseValidation
    {
        /// <summary>
        /// Taken from ApplicationParameters in the constructor and used only for the category
        /// name-clash lookups.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public CategoryValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        /// <summary>
        /// Create path: the clash lookup here passes only the name, while the edit overload also
        /// passes the record id.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Category.IsExistAsync(model.Name))
            {
                // A clash replaces Response with this single message instead of a list of field
                // errors, because the field rules already passed.
                Response = Response.Fail(ResponseState.BadRequest, Messages.CategoryNameExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // Level one needs only a name, while the second and third levels also need a selected
            // ParentId. A CategoryLevel outside these three runs no rule, so the method passes
            // unless Validator already holds errors.
            if (model.CategoryLevel == CategoryLevel.levelOne)
            {
                await Validator.IsRequired(model.Name, nameof(model.Name), Titles.CategoryName);
            }
            else if (model.CategoryLevel == CategoryLevel.SecondLevel)
            {
                await Validator.IsRequired(model.Name, nameof(model.Name), Titles.CategoryName);
                // A model without a parent records an error, filed under the Name key.
                await Validator.IsSelected(model.ParentId, nameof(model.Name), Titles.CategoryName);
            }
            else if (model.CategoryLevel == CategoryLevel.Thirdlevel)
            {
                await Validator.IsRequired(model.Name, nameof(model.Name), Titles.CategoryName);
                await Validator.IsSelected(model.ParentId, nameof(model.Name), Titles.CategoryName);
            }

            // Any key in Validator.Errors fails the request, and Response is built from the whole
            // Validator so all recorded field errors come back together.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Edit path: same order as the create overload, but the name-clash lookup also receives
        /// id.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, EditModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidateEditPropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Category.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.CategoryNameExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidateEditPropertyAsync(EditModel model)
        {
            if (model.CategoryLevel == CategoryLevel.levelOne)
            {
                await Validator.IsRequired(model.Name, nameof(model.Name), Titles.CategoryName);
            }
            else if (model.CategoryLevel == CategoryLevel.SecondLevel)
            {
                await Validator.IsRequired(model.Name, nameof(model.Name), Titles.CategoryName);
                await Validator.IsSelected(model.ParentId, nameof(model.Name), Titles.CategoryName);
            }
            else if (model.CategoryLevel == CategoryLevel.Thirdlevel)
            {
                await Validator.IsRequired(model.Name, nameof(model.Name), Titles.CategoryName);
                await Validator.IsSelected(model.ParentId, nameof(model.Name), Titles.CategoryName);
            }

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
