/*
 * Checks a company profile input for create or update. Permission goes through the base class with
 * fromController true, then the name is required, then the name is looked up for uniqueness in the
 * CompanyProfiles repository. The stages run in that order and the first one that fails sets
 * Response and returns false. A request that has both a missing name and no permission reports
 * only the permission failure.
 */
using IxdaLor.ERP.Core.Models.CompanyProfiles;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.CompanyProfiles
{
    public class CompanyProfileValidation : BaseValidation
    {
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public CompanyProfileValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // Reached only once the name has passed IsRequired; a match fails with Unavailable and
            // the CompanyProfileExists message.
            if (await _unitOfWork.CompanyProfiles.IsExistAsync(model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CompanyProfileExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: true)) return await Task.FromResult(false);
            if (!await ValidatePropertyAsync(model)) return await Task.FromResult(false);
            // The update lookup also receives the record id alongside the name.
            if (await _unitOfWork.CompanyProfiles.IsExistAsync(id, model.Name))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.CompanyProfileExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Core.Resources.Titles.CompanyProfileName);
            // A missing name gives BadRequest with the errors gathered by Validator.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
