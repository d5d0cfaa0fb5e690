/*
 * Checks user requests in three ways: a lone password against the configured policy, a lone email,
 * and whole user models on create and update. Model checks run permission, then field rules, then
 * name and number uniqueness through the user repository. They stop at the first failing stage and
 * store its failure in the inherited Response. Password rules come from the policy settings taken
 * at construction. Create demands a password, while update validates one only when it is given.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.User
{
    public class UserValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Policy values are read on every password check, and each of its five settings is passed
        /// straight to the validator.
        /// </summary>
        private readonly PasswordPolicySettings _passwordPolicy;
        public UserValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
            _passwordPolicy = parameters.PasswordPolicy;
        }

        /// <summary>
        /// Runs only the policy check, with no permission or uniqueness stage, and turns any
        /// recorded error into a BadRequest response.
        /// </summary>
        public async Task<bool> IsCorrectPasswordAsync(string password)
        {
            await ValidatePasswordAsync(password);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectEmailAsync(string email)
        {
            // The field key is the literal "Email" rather than a nameof expression.
            await Validator.IsEmail(email, "Email", Titles.UserEmail);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Callers here ignore the returned bool and read failures from Validator.Errors instead.
        /// </summary>
        private Task<bool> ValidatePasswordAsync(string password)
        {
            return Validator.MeetsPasswordPolicy(password, "Password", Titles.UserPassword,
                _passwordPolicy.MinimumLength,
                _passwordPolicy.RequireUppercase,
                _passwordPolicy.RequireLowercase,
                _passwordPolicy.RequireDigit,
                _passwordPolicy.RequireSpecialCharacter);
        }

        public async Task<bool> IsCorrectAsync(IUserModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model, true))
                return await Task.FromResult(false);

            if (await _unitOfWork.Users.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.UserExist);
                return await Task.FromResult(false);
            }
            // Number is checked only after the name passes, so a request that clashes on both
            // reports just the name conflict.
            if (await _unitOfWork.Users.IsExistAsync(model.Number))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.UserNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, IUserModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            // Passing false lets an update leave the password blank and so skip the password
            // rules.
            if (!await ValidatePropertyAsync(model, false))
                return await Task.FromResult(false);

            if (await _unitOfWork.Users.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.UserExist);
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Users.IsExistAsync(id, model.Number))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.UserNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }




        private async Task<bool> ValidatePropertyAsync(IUserModel model, bool passwordRequired)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.UserName);
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.UserNumber);
            // Example: create with an empty password records a required error and, being blank,
            // skips the policy check. Update with "abc" skips the required check but still runs
            // the policy on "abc". A whitespace-only password never reaches the policy check.
            if (passwordRequired)
                await Validator.IsRequired(model.Password, nameof(model.Password), Titles.UserPassword);
            if (!String.IsNullOrWhiteSpace(model.Password))
                await ValidatePasswordAsync(model.Password);
            await Validator.IsSelected(model.GroupId, nameof(model.GroupId), Titles.GroupName);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
