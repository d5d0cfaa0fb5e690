/*
 * Validates an origin-number record before it is stored. Both overloads run the inherited
 * permission check, then the rule that Name is required, then a repository lookup for a duplicate
 * name, and stop at the first step that fails. Each failure sets Response, which callers read
 * after a false result. The unit of work from ApplicationParameters supplies the lookup.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.OrigenNumbers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.OrigenNumbers
{
    public class OrigenNumberValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public OrigenNumberValidation(ApplicationParameters parameters)
            : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        public async Task<bool> IsCorrectAsync(IOrigenNumber model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);
            // Create path: the lookup gets only the name, so any existing record that the
            // repository matches to this name causes a rejection.
            if (await _unitOfWork.OrigenNumbers.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.OrigenNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(IOrigenNumber model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.OrigenNumberName);
            // A missing Name is the only field error possible here, and it is returned as a
            // BadRequest carrying the Validator's errors.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Update path: the record's id goes into the lookup alongside the name, unlike the create
        /// overload.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, IOrigenNumber model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);
            if (await _unitOfWork.OrigenNumbers.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.OrigenNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
