/*
 * Guards the two recovered-sales operations. The InputModel overload checks permission, requires a
 * positive Number, and then rejects a number that already exists. The Guid overload checks
 * permission and then asks the sales invoice repository whether the invoice still has quantity
 * left to recover. Each failure writes its reason into Response and returns false without running
 * later steps.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.RecoveredSales
{
    public class RecoveredSalesValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public RecoveredSalesValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork!;
        }


        /// <summary>
        /// Field errors are gathered on Validator first, and the uniqueness query runs only after
        /// Number passes the greater-than-zero rule.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);


            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.RecoveredSales.IsExistAsync(model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.RecoveredSalesInvoiceNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
        /// <summary>
        /// Fails when HasQuantityToRecoverAsync returns false for the given invoice id, reporting
        /// SalesInvoiceCompleteRecovered. No field checks are made on this path.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid salesInvoiceId, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await _unitOfWork.SalesInvoices.HasQuantityToRecoverAsync(salesInvoiceId))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.SalesInvoiceCompleteRecovered);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator
                .MoreThanZero(model.Number, "Number", Titles.RecoveredSalesInvoiceNumber);

            // A failed Number check is reported under the key Number with the
            // RecoveredSalesInvoiceNumber title, as a BadRequest response.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
