/*
 * Gates shortcoming input on the caller's permission and on the shared Validator's error list. The
 * model's fields are not checked, so after the permission gate the result depends only on errors
 * Validator already holds.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Shortcomings;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Shortcomings
{
    public class ShortcomingValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;

        public ShortcomingValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork!;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);


            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {

            // No field rules run before this test, so it fails only if Validator already holds
            // errors when the method is called.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
