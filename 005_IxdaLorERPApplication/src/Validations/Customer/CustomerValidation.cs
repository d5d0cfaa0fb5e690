/*
 * Checks customer inputs for create, for update, and for a name-only request. Each path checks
 * permission with fromController false, then the field rules, then repository lookups for the name
 * and, for full models, the customer number. Stages stop at the first failure, leaving the reason
 * in Response and returning false. The name check on create is called without a customer type,
 * while the number check and both update checks pass CustomerType.Customer.
 */
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.Customer
{
    public class CustomerValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public CustomerValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, Core.EnumPermission permission)
        {
            if (! await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // This name lookup takes only the name, with no CustomerType argument.
            if (await _unitOfWork.Customers.IsExist(model.Name))
            {
                this.Response =Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CustomerNameExist);
                return await Task.FromResult(false);
            }
            // Runs only if the name is free, so a request that duplicates both name and number
            // reports CustomerNameExist.
            if (await _unitOfWork.Customers.IsExist(model.Number, Core.Models.Enums.Customers.CustomerType.Customer))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CustomerNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // The update lookups pass the id and CustomerType.Customer together with the name or
            // the number.
            if (await _unitOfWork.Customers.IsExist(id, model.Name, Core.Models.Enums.Customers.CustomerType.Customer))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CustomerNameExist);
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Customers.IsExist(id, model.Number, Core.Models.Enums.Customers.CustomerType.Customer))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CustomerNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Name-only path: requires a name and checks it with the same type-less lookup as create,
        /// without the number or limit rules.
        /// </summary>
        public async Task<bool> IsCorrectAsync(string name, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(name)) return false;
            if (await _unitOfWork.Customers.IsExist(name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CustomerNameExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(string name)
        {
            // The error key is the literal "Name", the same key that nameof(model.Name) gives in
            // the model overload.
            await Validator.IsRequired(name, "Name", Core.Resources.Titles.CustomerName);
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return false;
            }
            return true;
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Core.Resources.Titles.CustomerName);
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Core.Resources.Titles.CustomerNumber);
            // Number must pass MoreThanZero, while AllowedValue and MaximumPaymentPeriod are
            // checked with ZeroOrMore instead.
            await Validator.ZeroOrMore(model.AllowedValue, nameof(model.AllowedValue), Core.Resources.Titles.AllowedValue);
            await Validator.ZeroOrMore(model.MaximumPaymentPeriod, nameof(model.MaximumPaymentPeriod), Core.Resources.Titles.MaximumPaymentPeriod);
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
