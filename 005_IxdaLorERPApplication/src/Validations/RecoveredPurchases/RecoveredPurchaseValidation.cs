/*
 * Decides whether a recovered purchase may be saved. It checks the caller's permission through the
 * base class, then records field errors on the shared Validator, then asks the unit of work
 * whether the invoice number is already taken. Each stage runs only if the one before it passed,
 * and any failure leaves its reason in Response before returning false.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.RecoveredPurchases
{
    public class RecoveredPurchaseValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;

        public RecoveredPurchaseValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            // The null-forgiving operator only silences the compiler. If UnitOfWork is null, the
            // failure shows up at the first repository access in IsCorrectAsync.
            _unitOfWork = parameters.UnitOfWork!;
        }

        public async Task<bool> IsCorrectAsync(IRecoveredPurchaseModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            // The duplicate lookup comes last, so the database is not queried for input that has
            // already failed.
            if (await _unitOfWork.RecoveredPurchases.IsExistAsync(model.Number))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceExists);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(IRecoveredPurchaseModel model)
        {
            await Validator.MoreThanZero(model.Number, "Number", Titles.PurchaseInvoiceNumber);
            await Validator.IsSelected(model.PurchaseInvoiceId, "PurchaseInvoiceId", Titles.PurchaseInvoice);
            await Validator.TrueDate(model.Date, "Date", Titles.InvoiceDate);


            // All three field checks run before this test, so Response lists every failing field
            // at once rather than only the first.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
