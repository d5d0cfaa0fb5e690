/*
 * Checks a bank input for create or update. Permission goes through the base class with
 * fromController set to true, then the name is required, then the name must not already be taken
 * in the Banks repository. Each stage stops the chain on failure, setting Response to the reason
 * and returning false; true means all three passed.
 */
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.Bank
{
    public class BankValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public BankValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // Uniqueness is queried only once the name has passed IsRequired; a duplicate fails
            // with Unavailable and the BankExists message.
            if (await _unitOfWork.Banks.IsExistAsync(model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.BankExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // The update path hands the id to IsExistAsync together with the name.
            if (await _unitOfWork.Banks.IsExistAsync(id, model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.BankExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Core.Resources.Titles.BankName);
            // Any error recorded by IsRequired becomes a BadRequest response built from the
            // Validator's errors.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
