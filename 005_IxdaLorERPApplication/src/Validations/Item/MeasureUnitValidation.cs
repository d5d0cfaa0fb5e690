/*
 * Validates measure-unit input for create and update. It runs the inherited permission check, then
 * the Name rule, then a name-uniqueness query through the unit of work. Each step returns false at
 * once on failure, and steps of this class record the reason in the inherited Response for callers
 * to read.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.Item
{
    public class MeasureUnitValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

        /// <summary>
        /// Create path: if any measure unit already uses the name, the check fails with
        /// MeasureUnitExist.
        /// </summary>
        public async Task<bool> IsCorrectAsync(IMeasureUnit model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.MeasureUnit.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.MeasureUnitExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Only Name is validated; any error present in Validator afterwards produces a BadRequest
        /// response built from it.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(IMeasureUnit model)
        {
            await Validator.IsRequired(model.Name, "Name", Titles.MeasureUnitName);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Update path: the same sequence, with the edited record's id also passed to the
        /// uniqueness query.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, IMeasureUnit model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.MeasureUnit.IsExistAsync(id, model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.MeasureUnitExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
