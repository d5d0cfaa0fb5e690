/*
 * Validates item-group input for create and update. It runs the inherited permission check, then
 * rules on Name and Quantity, then a name-uniqueness query through the unit of work. The first
 * failing step returns false, and steps of this class put their reason in the inherited Response.
 */
using IxdaLor.ERP.Core.Models.ItemGroups;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.ItemGroups
{
    public class ItemGroupValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

        /// <summary>
        /// Create path: if any item group already holds the name, the check fails with
        /// ItemGroupExist.
        /// </summary>
        public async Task<bool> IsCorrectAsync(IItemGroup model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.ItemGroups.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.ItemGroupExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Both rules run before errors are counted, so a model failing both the Name rule and the
        /// Quantity rule reports both in one BadRequest response.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(IItemGroup model)
        {
            await Validator.IsRequired(model.Name, "Name", Titles.ItemGroupName);
            await Validator.MoreThanZero(model.Quantity, "Quantity", Titles.Quantity);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Update path: the same checks, with the id passed to the uniqueness query alongside the
        /// name.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id ,IItemGroup model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.ItemGroups.IsExistAsync(id, model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.ItemGroupExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
