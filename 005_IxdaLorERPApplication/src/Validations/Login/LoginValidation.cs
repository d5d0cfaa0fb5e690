/*
 * Checks that a login request carries both a user name and a password, with no permission or
 * repository step. Both rules run before the error count is read, so a request missing both fields
 * reports both at once.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Login
{
    public class LoginValidation : BaseValidation
    {
        public LoginValidation()
            :base()
        {
        }
        public LoginValidation(ICurrentUser user) : base(user)
        {
        }
        public async Task<bool> IsCorrectAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), SharedProperty.UserName);
            await Validator.IsRequired(model.Password, nameof(model.Password), SharedProperty.UserPassword);
            // After a false result, Response holds the Validator's errors as a BadRequest.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
