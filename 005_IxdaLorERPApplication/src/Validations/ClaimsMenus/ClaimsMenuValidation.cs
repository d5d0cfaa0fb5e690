/*
 * Checks a claims menu item against the caller's permission and two field rules: a valid date and
 * a value above zero. No repository lookup is made here. The create and update overloads therefore
 * do the same work, and the update overload does not read its id argument.
 */
using IxdaLor.ERP.Core.Models.ClaimsMenus;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.ClaimsMenus
{
    public class ClaimsMenuValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public ClaimsMenuValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(IClaimsMenu model, Core.EnumPermission permission)
        {
            if (! await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, IClaimsMenu model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(IClaimsMenu model)
        {
            await Validator.TrueDate(model.Date, nameof(model.Date), Core.Resources.Titles.ClaimsMenuDate);
            await Validator.MoreThanZero(model.Value, nameof(model.Value), Core.Resources.Titles.ClaimsMenuValue);
            // Both rules run before this test, so a bad date and a zero value are reported
            // together in one BadRequest response.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
