/*
 * Validates port create and update requests: permission first, then a required name, then a
 * uniqueness lookup on that name. Both public entry points share ValidatePropertyAsync and differ
 * only in which repository overload performs the duplicate check. Each failure leaves a failure
 * Response and returns false.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Ports;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Ports
{
    public class PortValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public PortValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        /// <summary>
        /// Create path: any existing port with the same name is rejected with PortExists and a
        /// BadRequest state.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model)) { return await Task.FromResult(false); }

            if (await _unitOfWork.Ports.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PortExists);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Update path: the id is passed to the repository together with the name, so the duplicate
        /// lookup uses the id-taking overload rather than the create-time one.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model)) { return await Task.FromResult(false); }

            if (await _unitOfWork.Ports.IsExistAsync(id, model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PortExists);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // Name is the only field this validator checks.
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.PortName);

            // Any recorded error produces an Unacceptable response built from the validator, and
            // the repository is not queried.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.Unacceptable);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
