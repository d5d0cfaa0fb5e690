/*
 * Validates inventory-adjustment input in two model shapes. Both public checks call the inherited
 * permission check with true. The InputModel check then requires a valid Date and asks the
 * ItemDamages repository whether the adjustment Number is already used. The InputModelV2 check has
 * no field rules and no uniqueness query. Failures return false with the reason in the inherited
 * Response.
 */
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.InventoryAdjustments
{
    public class InventoryAdjustmentValidation : BaseValidation
    {
        readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// This constructor relies on the base type's parameterless constructor, so no current user
        /// reaches BaseValidation. The ApplicationParameters constructor below does pass one.
        /// </summary>
        public InventoryAdjustmentValidation(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public InventoryAdjustmentValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        /// <summary>
        /// If IsAdjustmentExistAsync reports the Number as already known, the check fails with
        /// InventoryAdjustmentsDateNumberExists. Only Number is passed to that query, not Date.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, true))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.ItemDamages.IsAdjustmentExistAsync(model.Number))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.InventoryAdjustmentsDateNumberExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Date is the only rule; any error present afterwards turns into a BadRequest response
        /// built from the Validator.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.TrueDate(model.Date, "Date", Titles.InventoryAdjustmentsDate);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }


        /// <summary>
        /// After the permission check, the result rests only on the V2 property step below; nothing
        /// is looked up through the unit of work.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModelV2 model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, true))
            {
                return await Task.FromResult(false);
            }

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Adds no rules of its own, so it returns false only when Validator.Errors already holds
        /// entries from earlier checks on this instance.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModelV2 model)
        {
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
