/*
 * Validates a manually recovered sale. The inherited permission check runs first, then Number must
 * be above zero, then the repository is asked whether that invoice number is already recorded. The
 * first failing step sets Response and returns false, and only a request that passes all three
 * steps returns true. The single overload takes no id, so the duplicate test goes by number alone.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.ManualRecoveredSales
{
    public class ManualRecoveredSaleValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public ManualRecoveredSaleValidation(ApplicationParameters parameters)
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
            if (await _unitOfWork.ManualRecoveredSales.IsNumberExistAsync(model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.RecoveredSalesInvoiceNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // A Number of 0 or below adds an error under the key "Number", and the count check
            // below reports it as a BadRequest.
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.RecoveredSalesInvoiceNumber);
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
