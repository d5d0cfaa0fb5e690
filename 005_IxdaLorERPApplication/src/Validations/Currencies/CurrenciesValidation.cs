/*
 * Checks currency inputs. Create and update check permission, require a name and a code, require
 * an exchange rate above zero, and then look the name up in the Currencies repository. A third
 * overload takes only a permission and an id, and refuses when HasItemAsync reports items for that
 * currency. Every path returns false at its first failure with the reason stored in Response, and
 * each passes fromController true to the base permission check.
 */
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.Currencies
{
    public class CurrenciesValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public CurrenciesValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // Only the name is tested for uniqueness; the code is required but is not compared
            // against existing currencies.
            if (await _unitOfWork.Currencies.IsExistAsync(model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CurrenciesExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // Update passes the id with the name to the repository lookup.
            if (await _unitOfWork.Currencies.IsExistAsync(id, model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CurrenciesExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Core.Resources.Titles.CurrenciesName);
            await Validator.IsRequired(model.Code, nameof(model.Code), Core.Resources.Titles.CurrenciesCode);
            await Validator.MoreThanZero(model.ExchangeRate, nameof(model.ExchangeRate), Core.Resources.Titles.CurrenciesExchangeRate);
            // Name, code and rate are all checked first, so an empty code with a rate of 0 yields
            // two errors in the same BadRequest response.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// No field rules run here; after the permission check, the result depends only on whether
        /// the currency has items, and a currency with items fails with Unavailable and
        /// CurrenciesHasItem.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Core.EnumPermission permission, Guid id)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (await _unitOfWork.Currencies.HasItemAsync(id)) 
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CurrenciesHasItem);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
