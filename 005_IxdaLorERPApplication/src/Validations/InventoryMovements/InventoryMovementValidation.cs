/*
 * Validates a stock movement before it is created. It runs the inherited permission check, then
 * rules on the source inventory, target inventory and date, then a check that the movement Number
 * is unused. The first failing step returns false, and its reason goes into the inherited
 * Response.
 */
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.InventoryMovements
{
    public class InventoryMovementValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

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
            // If the InventoryMovements repository reports the Number as existing, the check fails
            // with InventoryMovementNumberExists.
            if (await _unitOfWork.InventoryMovements.IsExistAsync(model.Number))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.InventoryMovementNumberExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Both inventory fields share the InventoryName title, so their errors are told apart only
        /// by the field names passed with them. All three rules run before errors are counted.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.FromInventoryId, "FromInventoryId", Titles.InventoryName);
            await Validator.IsRequired(model.ToInventoryId, "ToInventoryId", Titles.InventoryName);
            await Validator.TrueDate(model.Date, "Date", Titles.inventoryMovementData);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
