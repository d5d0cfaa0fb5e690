/*
 * Validates a marketer for create and update. Both overloads run the inherited permission check
 * and the same field rules. They then look for a duplicate name and, only when the name is free,
 * for a duplicate number, so at most one duplicate message is returned. The create overload checks
 * the name in the Accounts repository under AccountType.Marketer and the number in the Customers
 * repository under CustomerType.Marketer. The update overload checks both values in the Marketers
 * repository and passes the record's id with each.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Marketers
{
    public class MarketerValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public MarketerValidation(ApplicationParameters parameters)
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
            // The name check wins over the number check: if a new marketer's name and number are
            // both taken, Response carries only the name message.
            if (await _unitOfWork.Accounts.IsExist(model.Name, AccountType.Marketer))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketerNameExist);
                return await Task.FromResult(false);
            }
            else if (await _unitOfWork.Customers.IsExist(model.Number, CustomerType.Marketer))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketerNumberExist);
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
            // Here the id goes into both lookups, and the repository differs from the create path.
            // A change to the duplicate rules in one overload therefore needs a matching change in
            // the other.
            if (await _unitOfWork.Marketers.IsExist(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketerNameExist);
                return await Task.FromResult(false);
            }
            else if (await _unitOfWork.Marketers.IsExist(id, model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.MarketerNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // All six rules run before the error count is read, so every failing field is reported
            // together. For example, Number 0 with AllowedValue -5 gives two errors. Name must be
            // present, Number above zero, AllowedValue and MaximumPaymentPeriod zero or more, and
            // StreetId and MarketingAreaId must each pass the selection rule.
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.MarketerName);
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.MarketerNumber);
            await Validator.ZeroOrMore(model.AllowedValue, nameof(model.AllowedValue), Titles.AllowedValue);
            await Validator.ZeroOrMore(model.MaximumPaymentPeriod, nameof(model.MaximumPaymentPeriod), Titles.MaximumPaymentPeriod);
            await Validator.IsSelected(model.StreetId, nameof(model.StreetId), Titles.Street);
            await Validator.IsSelected(model.MarketingAreaId, nameof(model.MarketingAreaId), Titles.MarketingArea);
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
