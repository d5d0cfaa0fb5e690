/*
 * Validates sales invoices for create and for edit. Both public overloads check permission through
 * the base class and then run field checks on the shared Validator. The create path checks the
 * totals plus the target and payment account selections, while the edit path checks only the two
 * totals. No repository lookups are made here, so the result depends on permission and on the
 * model's own values.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.SalesInvoices
{
    public class SalesInvoiceValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;

        public SalesInvoiceValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork!;
        }

        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);


            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {

            // TotalValue must be strictly positive while TotalReduction may be zero, so a total of
            // 0 fails but a reduction of 0 passes.
            await Validator.MoreThanZero(model.TotalValue, "TotalValue", Titles.Totel);
            await Validator.ZeroOrMore(model.TotalReduction, "TotalReduction", Titles.TotelReduction);
            // The account id comes from the nested TargetAccount object and is reported under the
            // key AccountId.
            await Validator.IsSelected(model.TargetAccount.AccountId, "AccountId", Titles.Account);
            await Validator.IsSelected(model.PaymentAccountId, "PaymentAccountId", Titles.PaymentAccount);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }


        /// <summary>
        /// Edit path: it has the same permission gate, but overload resolution on EditModel picks
        /// the narrower field checks below.
        /// </summary>
        public async Task<bool> IsCorrectAsync(EditModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Accounts are not rechecked on edit; only the two totals are validated.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(EditModel model)
        {

            await Validator.MoreThanZero(model.TotalValue, "TotalValue", Titles.Totel);
            await Validator.ZeroOrMore(model.TotalReduction, "TotalReduction", Titles.TotelReduction);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

    }
}
