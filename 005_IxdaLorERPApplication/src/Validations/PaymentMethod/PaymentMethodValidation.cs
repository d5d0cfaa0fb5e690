/*
 * Validates a payment method for create and update, with the bank id passed beside the model
 * rather than read from it. Each overload runs the inherited permission check and the field rules.
 * It then runs a duplicate-name lookup and, only when the name is free, a bank-account-number
 * lookup. The first failure sets Response and returns false. The update overload passes its id to
 * both lookups.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.PaymentMethod
{
    public class PaymentMethodValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public PaymentMethodValidation(ApplicationParameters parameters)
            : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission, Guid bankId)
        {
            // The call is unqualified, but it takes a permission and a bool, so it matches neither
            // overload declared here and resolves to the inherited check.
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model, bankId))
                return await Task.FromResult(false);
            if (await _unitOfWork.PaymentMethods.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.PaymentNameExists);
                return await Task.FromResult(false);
            }
            else if (await _unitOfWork.PaymentMethods.IsNumberExist(model.BankAccountNumber))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.BankAccountNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission, Guid bankId)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model, bankId))
                return await Task.FromResult(false);
            if (await _unitOfWork.PaymentMethods.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.PaymentNameExists);
                return await Task.FromResult(false);
            }
            else if (await _unitOfWork.PaymentMethods.IsNumberExist(id, model.BankAccountNumber))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.BankAccountNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(InputModel model, Guid bankId)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.PaymentMethodName);
            // DiscountPercentage must pass the integer range rule with bounds 0 and 100. All four
            // rules run before the count is read, so a blank name and a discount of 150 are
            // reported together.
            await Validator.TrueIntRange(model.DiscountPercentage, nameof(model.DiscountPercentage), Titles.BankAcountNumber, 0, 100);
            await Validator.IsRequired(model.BankAccountNumber, nameof(model.BankAccountNumber), Titles.BankAcountNumber);
            // The bank id is checked as a selection under the key "bankId", so its error sits
            // apart from the model's own field keys.
            await Validator.IsSelected(bankId, nameof(bankId), Titles.Bank);
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
