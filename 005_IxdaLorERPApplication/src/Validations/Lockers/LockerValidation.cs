/*
 * Validates a locker before it is stored. Both overloads run the inherited permission check, then
 * the rule that Name is required, then a repository lookup for a duplicate name, and stop at the
 * first step that fails. Each failure leaves an explanation in Response, which callers read after
 * a false result. The unit of work taken from ApplicationParameters supplies the lookup.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Lockers
{
    public class LockerValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public LockerValidation(ApplicationParameters parameters)
            : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        /// <summary>
        /// Create path: the duplicate lookup gets only the name, so a new locker named "A" is
        /// rejected whenever the repository reports "A" as existing.
        /// </summary>
        public async Task<bool> IsCorrectAsync(ILocker model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);
            if (await _unitOfWork.Lockers.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.LockerExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(ILocker model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.LockerName);
            // Any error key in the inherited Validator fails the check, and those collected errors
            // go into Response as a BadRequest.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Update path: the lookup gets the record's id along with the name, unlike the create
        /// overload, whose lookup takes the name alone.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, ILocker model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);
            if (await _unitOfWork.Lockers.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.LockerExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
