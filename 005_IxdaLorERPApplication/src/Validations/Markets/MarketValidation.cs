/*
 * Validates a market for create and update. Both overloads run the inherited permission check and
 * the same field rules. They then look for a duplicate name and, only when the name is free, for a
 * duplicate number, so at most one duplicate message is returned. The create overload checks the
 * name in the Accounts repository under AccountType.Market and the number in the Customers
 * repository under CustomerType.Market. The update overload checks both values in the Markets
 * repository and passes the record's id with each.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Markets
{
    public class MarketValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public MarketValidation(ApplicationParameters parameters)
            : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);
            // The name check comes first: a new market whose name and number are both taken gets
            // only the name message.
            if (await _unitOfWork.Accounts.IsExist(model.Name, AccountType.Market))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketNameExist);
                return await Task.FromResult(false);
            }
            else if (await _unitOfWork.Customers.IsExist(model.Number, CustomerType.Market))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);
            // The id goes into both lookups, and the repository differs from the create path, so
            // the duplicate rules of the two overloads have to be kept in step by hand.
            if (await _unitOfWork.Markets.IsExist(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketNameExist);
                return await Task.FromResult(false);
            }
            else if (await _unitOfWork.Markets.IsExist(id, model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // All five rules run before the error count is read, so a blank name and a Number of 0
            // are reported together. Unlike the marketer rules, there is no marketing-area
            // selection here: only StreetId must pass the selection rule.
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.MarketName);
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.MarketNumber);
            await Validator.ZeroOrMore(model.AllowedValue, nameof(model.AllowedValue), Titles.AllowedValue);
            await Validator.ZeroOrMore(model.MaximumPaymentPeriod, nameof(model.MaximumPaymentPeriod), Titles.MaximumPaymentPeriod);
            await Validator.IsSelected(model.StreetId, nameof(model.StreetId), Titles.Street);
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
