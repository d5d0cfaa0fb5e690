/*
 * Validates item-damage input before it is created. It runs the inherited permission check, then a
 * Date rule, then a check through the ItemDamages repository that the Number is unused. The first
 * failure returns false, and for the last two steps the reason goes into the inherited Response.
 */
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.ItemDamages
{
    public class ItemDamageValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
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
            // Uses IsDamageExistAsync on the same repository that the adjustment check queries
            // with IsAdjustmentExistAsync.
            if (await _unitOfWork.ItemDamages.IsDamageExistAsync(model.Number))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.ItemDamageNumberExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Date is the only rule; if the error set is non-empty afterwards, it becomes a BadRequest
        /// response.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.TrueDate(model.Date, "Date", Titles.DamageDate);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
