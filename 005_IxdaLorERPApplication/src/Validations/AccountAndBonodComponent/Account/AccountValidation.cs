/*
 * Validates account create and edit requests in three stages: the base permission check,
 * required-field checks on the model, then a repository lookup for a clashing account name. Each
 * stage runs only if the earlier one passed. On failure the method returns false with Response set
 * to the matching failure, which callers read afterwards.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.AccountAndBonodComponent.Account
{
    public class AccountValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;

        public AccountValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }


        /// <summary>
        /// Create path: only the name is checked against existing accounts, and a match yields a
        /// Conflict response.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }

            if (await _unitOfWork.Accounts.IsExist(model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.AccountNameExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Edit path: the same stages run, but the uniqueness lookup also receives the account id,
        /// and a match yields the same Conflict message.
        /// </summary>
        public async Task<bool> IsCorrectAsync(EditModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }

            if (await _unitOfWork.Accounts.IsExist(model.AccountId, model.Name))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.AccountNameExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }


        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsSelected(model.AccountTreeId, nameof(model.AccountTreeId), Titles.AccountTree);
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.AccountName);

            // Both field checks run before this test, so errors on either field are collected in
            // Validator and returned together in one response.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(EditModel model) 
        { 
            // Editing requires an account to be selected, where creation requires an account tree
            // instead.
            await Validator.IsSelected(model.AccountId, nameof(model.AccountId), Titles.Account);
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.AccountName);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
