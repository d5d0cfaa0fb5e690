/*
 * Checks an account transfer input before it is created or updated. The caller's permission is
 * checked through the base class, then the field rules, then that the receipt number is not
 * already recorded. Both public overloads run these three stages in the same order and stop at the
 * first failure, which leaves its reason in Response and returns false. The update overload also
 * passes the record's id to the repository lookup.
 */
using IxdaLor.ERP.Core.Models.AccountTransfer;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Validations.AccountTransfers
{
    public class AccountTransferValidation : BaseValidation
    {
        /// <summary>
        /// Taken from ApplicationParameters; its AccountTransfers repository answers the receipt
        /// number lookups.
        /// </summary>
        private readonly IRepositories.IUnitOfWork _unitOfWork;

        public AccountTransferValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return false;
            if (!await ValidatePropertyAsync(model)) return false;
            // Runs only after the field checks pass, so a number that fails MoreThanZero never
            // reaches the repository; a match fails with Unavailable and the ReciptNumberExist
            // message.
            if (await _unitOfWork.AccountTransfers.IsExistAsync(model.Number))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.ReciptNumberExist);
                return false;
            }
            return true;
        }

        public async Task<bool> IsCorrectAsync(Guid id, InputModel model, Core.EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, fromController: false)) return false;
            if (!await ValidatePropertyAsync(model)) return false;
            // Unlike the create path, the id is passed with the number to the repository lookup.
            if (await _unitOfWork.AccountTransfers.IsExistAsync(id, model.Number))
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, Core.Resources.Messages.ReciptNumberExist);
                return false;
            }
            return true;
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Core.Resources.Titles.ReciptNumber);
            await Validator.MoreThanZero(model.Value, nameof(model.Value), Core.Resources.Titles.ReciptValue);
            await Validator.IsSelected(model.DebitAccountId, nameof(model.DebitAccountId), Core.Resources.Titles.Account);
            await Validator.IsSelected(model.CreditAccountId, nameof(model.CreditAccountId), Core.Resources.Titles.Account);

            // All four checks run before this test, so the BadRequest response carries every field
            // error found, not just the first.
            if (Validator.Errors.Keys.Count > 0)
            {
                this.Response = Response.Fail(Validator, Core.Shared.ResponseState.BadRequest);
                return false;
            }

            // منع التحويل من حساب لنفسه
            if (model.DebitAccountId == model.CreditAccountId)
            {
                this.Response = Response.Fail(Core.Shared.ResponseState.Unavailable, "لا يمكن التحويل من حساب إلى نفسه — اختر حسابين مختلفين.");
                return false;
            }

            return true;
        }
    }
}
