/*
 * Validates fast-menu input before it is created or updated. Each public check runs the inherited
 * permission check, then the required-field rule, then a name-uniqueness query through the unit of
 * work, and stops at the first step that fails. When a step of this class fails, it stores a
 * failure in the inherited Response and returns false, so callers should read Response only after
 * a false result. Rule errors collect in the inherited Validator, and its error count decides the
 * outcome.
 */
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Validations.FastMenus
{
    public class FastMenuValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;

        /// <summary>
        /// Create path: if any fast menu already holds the name, the check fails with the
        /// FastMenuExist message and the BadRequest state.
        /// </summary>
        public async Task<bool> IsCorrectAsync(IFastMenu model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.FastMenu.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.FastMenuExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Name is the only rule here. Any entry in Validator.Errors after it, including one that
        /// was already there, becomes a BadRequest response that carries the Validator.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(IFastMenu model)
        {
            await Validator.IsRequired(model.Name, "Name", Titles.FastMenuName);


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Update path: the steps match the create check, except that the uniqueness query also
        /// receives the id of the record being edited.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, IFastMenu model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.FastMenu.IsExistAsync(id, model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.FastMenuExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
