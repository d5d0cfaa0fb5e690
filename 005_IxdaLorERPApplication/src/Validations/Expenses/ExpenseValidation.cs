/*
 * Checks an expense input for create or update. Permission goes through the base class with
 * fromController false, then the name is required, then the name is looked up for uniqueness in
 * the Expenses repository. The first failing stage sets Response to its reason and returns false,
 * so the later stages, including the repository query, never run after a failure.
 */
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.Expenses
{
    public class ExpenseValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public ExpenseValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, Core.EnumPermission permission)
        {
            if (! await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // Queried only after the name has passed IsRequired; a match fails with Unavailable
            // and ExpenseNameExist.
            if (await _unitOfWork.Expenses.IsExistAsync(model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.ExpenseNameExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // The update lookup also receives the id argument along with the name.
            if (await _unitOfWork.Expenses.IsExistAsync(id, model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.ExpenseNameExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Core.Resources.Titles.ExpenseName);
            // Errors from IsRequired become a BadRequest response that carries the Validator's
            // error list.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
