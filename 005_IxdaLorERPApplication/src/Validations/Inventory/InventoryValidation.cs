/*
 * Validates inventory input for create and update, and guards a third, id-only case. Each public
 * method begins with the inherited permission check. Create and update then apply the Name rule
 * and a name-uniqueness query. The id-only check asks the repository whether the inventory has
 * items, and then whether it is referenced in purchases. Steps run in order, and the first failure
 * returns false with its reason stored in the inherited Response.
 */
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.Inventory
{
    public class InventoryValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

        /// <summary>
        /// Create path: if any inventory already holds the name, the check fails with
        /// InventoryExists.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Inventory.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.InventoryExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Only Name is checked. If Validator.Errors holds any entry afterwards, it becomes a
        /// BadRequest response that carries the Validator.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, "Name", Titles.InventoryName);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Update path: identical to create, except that the id is also passed to the uniqueness
        /// query.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Inventory.IsExistAsync(id, model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.InventoryExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// The item check comes before the purchase check. An inventory that has items therefore
        /// fails with InventoryHasItem, and the purchase query is never run for it. No model rules
        /// apply in this case.
        /// </summary>
        public async Task<bool> IsCorrectAsync(EnumPermission permission, Guid id)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Inventory.HasItemAsync(id))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.InventoryHasItem);
                return await Task.FromResult(false);
            }

            if (await _unitOfWork.Inventory.IsInvokInPurchaseAsync(id))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.InventoryInvokInPurchase);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
