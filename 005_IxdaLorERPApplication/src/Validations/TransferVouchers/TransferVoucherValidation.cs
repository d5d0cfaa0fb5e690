/*
 * Checks a transfer voucher before it is saved. Permission goes through the base class, then five
 * field rules run on the shared Validator, then a duplicate lookup runs on the voucher number. The
 * lookup takes the voucher Type along with the Number, so the number is checked together with its
 * type rather than on its own. Validation stops at the first failing stage and leaves the reason
 * in Response.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.TransferVouchers
{
    public class TransferVoucherValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;

        public TransferVoucherValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork!;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync( model))
                return await Task.FromResult(false);

            if (await _unitOfWork.TransferVouchers.IsExistAsync(model.Number, model.Type))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ReciptNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }


        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // Number and Value must be above zero, while Paid may be zero; for example, Value 100
            // with Paid 0 passes these checks.
            await Validator.MoreThanZero(model.Number, "Number", Titles.ReciptNumber);
            await Validator.MoreThanZero(model.Value, "Value", Titles.ReciptValue);
            await Validator.ZeroOrMore(model.Paid, "Paid", Titles.Paid);
            await Validator.IsSelected(model.TargetAccountId, "TargetAccountId", Titles.Account);
            // The payment account selection is reported under the PaymentType title rather than an
            // account title.
            await Validator.IsSelected(model.PaymentAccountId, "PaymentAccountId", Titles.PaymentType);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

    }
}
