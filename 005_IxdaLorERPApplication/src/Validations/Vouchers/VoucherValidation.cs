/*
 * Checks voucher create and update requests: permission first, then field rules, then a uniqueness
 * lookup in the voucher repository. Each failing stage stores its failure in the inherited
 * Response and returns false, so later stages are skipped. Uniqueness is judged on number and type
 * together, and update also passes the record id.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Vouchers
{
    public class VoucherValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public VoucherValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission,false))
            {
                return await Task.FromResult(false);
            }

            if(!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            
            // Number and type are checked as a pair, so the same number passes under a different
            // type but conflicts under the same one.
            if (await _unitOfWork.Vouchers.IsExistAsync(model.Number, model.Type ))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.ReciptNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }

            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
                        
            if (await _unitOfWork.Vouchers.IsExistAsync(id, model.Number, model.Type))
            {
                Response = Response.Fail(ResponseState.Conflict, Messages.ReciptNumberExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }




        /// <summary>
        /// Amounts fall under two rules: Number and Value must be above zero, while Paid and
        /// Discount may be zero. For example, Value 0 fails, but Paid 0 with Discount 0 passes.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.ReciptNumber);
            await Validator.MoreThanZero(model.Value, nameof(model.Value), Titles.ReciptValue);

            await Validator.ZeroOrMore(model.Paid, nameof(model.Paid), Titles.Paid);
            await Validator.ZeroOrMore(model.Discount, nameof(model.Discount), Titles.Discount);

            await Validator.IsSelected(model.TargetAccountId, nameof(model.TargetAccountId), Titles.Account);
            await Validator.IsSelected(model.PaymentAccountId, nameof(model.PaymentAccountId), Titles.PaymentType);

            // A check number is required only for reserved vouchers, and otherwise it may be left
            // empty.
            if(model.IsReserved)
                await Validator.IsRequired(model.CheckNumber, nameof(model.CheckNumber), Titles.CheckNumber);

            // Every field rule has recorded its errors before this test, so a single BadRequest
            // response is built from the validator.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
