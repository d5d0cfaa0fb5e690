/*
 * Lists unpaid customer commissions with the accounts that can pay them, and pays out a chosen set
 * as one exchange voucher. ExchangeAsync checks permission, the financial write guard and
 * department ownership of the payment account, of each commission's account and of an account
 * fetched by fixed number, then marks each commission paid and sums the values.
 * AddDenarWalletStampedDetailAsync then writes a credit line on the payment account and a debit
 * line on the fixed account under one voucher number. The voucher and a user log are added, and a
 * single CompleteAsync commits it all.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories.CustomerCommissions;
using IxdaLor.ERP.Application.Validations.CustomerCommissions;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.CustomerCommissions;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.CustomerCommissions;
using IxdaLor.ERP.Core.Extensions.Vouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Vouchers;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using VoucherOutputModel = IxdaLor.ERP.Core.Models.Voucher.OutputModel;
using OutputModel = IxdaLor.ERP.Core.Models.CustomerCommissions.OutputModel;

namespace IxdaLor.ERP.Application.Business.CustomerCommissions
{
    public class CommissionBusiness : Business
    {
        //----------------------------------
        #region Global Objects
        private readonly CommissionValidation _validation;
        /// <summary>
        /// Captured once from the current user and used only as the author of the user log; the
        /// ledger lines and voucher use the user loaded from model.UserId instead.
        /// </summary>
        private readonly Guid _userId;
        #endregion
        //----------------------------------
        #region Constructor
        public CommissionBusiness(ApplicationParameters parameters) : base(parameters)
        {
            // The validator is bound to the current user, so the permission checks in IndexAsync
            // and ExchangeAsync are made against that user.
            _validation = new CommissionValidation(parameters.CurrentUser);
            _userId = parameters.CurrentUser.Id;
        }
        #endregion
        //----------------------------------
        #region Get
        public async Task<Response<PreLoadModel>> IndexAsync()
        {
            //-------------
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewCustomerCommission, false))
                return (Response<PreLoadModel>)_validation.Response;
            //-------------
            var commissions = await UnitOfWork.CustomerCommissions
                .SearchAsync<OutputModel>(AsCustomerCommission.Model, AsCustomerCommission.GetNotPaid);
            //-------------
            var accounts = await UnitOfWork.Accounts
                .GetAccountsAsync<IxdaLor.ERP.Core.Shared.KeyValuePair>(null, AsAccount.KeyVal, AsAccount.GetPaymentAndTreasuryAccounts);
            //-------------
            var model = new PreLoadModel
            {
                Commissions = commissions,
                PaymentAccounts = accounts
            };
            //-------------
            return Response.Success(model);
            //-------------
        }
        #endregion
        //----------------------------------
        #region Exchange
        public async Task<Response<VoucherOutputModel>> ExchangeAsync(InputModel model)
        {
            //-------------
            if (!await _validation.IsCorrectAsync(EnumPermission.ExchangeCustomerCommission, false))
                return (Response<VoucherOutputModel>)_validation.Response;
            //-------------
            if (!WriteGuard.CanPerformFinancialOperation(out var wgErr))
                return (Response<VoucherOutputModel>)wgErr;
            //-------------
            var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId, false);
            if (paymentAccount is null)
                return (Response<VoucherOutputModel>)Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            // حماية cross-tenant على حساب الدفع.
            if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var wgErr2))
                return (Response<VoucherOutputModel>)wgErr2;
            //-------------
            var user = await UnitOfWork.Users.FindAsync(model.UserId, false);
            if (user is null)
                return (Response<VoucherOutputModel>)Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);
            //-------------
            decimal totalValue = default;
            // Each commission is loaded by its Key; the pair's Value is used only to name it in
            // the not-found message. Example: commissions worth 150 and 250 give totalValue 400.
            // With an empty list totalValue stays 0 and a zero-amount voucher is still written.
            foreach (var commission in model.Commissions)
            {
                var _commission = await UnitOfWork.CustomerCommissions.GetByIdAsync(commission.Key);
                if (_commission is null)
                    return (Response<VoucherOutputModel>)Response.Fail(ResponseState.NotFound, $"{Messages.CommissionNotFound}{commission.Value}");

                // The commission carries no department of its own; its customer account does.
                var commissionAccount = await UnitOfWork.Accounts.FindAsync(_commission.AccountId, false);
                if (commissionAccount is null)
                    return (Response<VoucherOutputModel>)Response.Fail(ResponseState.NotFound, $"{Messages.CommissionNotFound}{commission.Value}");
                // The first commission that fails any check ends the whole exchange, so no partial
                // payout is made.
                if (!WriteGuard.CheckOwnership(commissionAccount.DepartmentId, out var wgErrCommission))
                    return (Response<VoucherOutputModel>)wgErrCommission;

                // The paid state set here is persisted by the CompleteAsync at the end of the
                // method.
                _commission.Paid();
                totalValue += _commission.Value;
            }
            //-------------
            int voucherNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(VoucherType.Exchange);
            //-------------
            await AddDenarWalletStampedDetailAsync(paymentAccount, AccountNature.Creditor, decimal.Zero, totalValue, model.Note, OperationType.ExchangeVoucher, voucherNumber, user, DateTime.Now);
            //-------------
            var account = await UnitOfWork.Accounts.GetByNumberAsync("40500001");
            // This and every earlier failure returns before CompleteAsync, so commissions already
            // marked paid in the loop are not committed by this method.
            if (account is null)
                return (Response<VoucherOutputModel>)Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

            // حماية cross-tenant على حساب العمولات.
            if (!WriteGuard.CheckOwnership(account.DepartmentId, out var wgErr3))
                return (Response<VoucherOutputModel>)wgErr3;

            // The same voucherNumber links both ledger lines and the voucher; this debit line's
            // Balance, the new running balance of the fixed-number account, is the one the voucher
            // stores.
            AccountDetail accountDetails =
                await AddDenarWalletStampedDetailAsync(account, AccountNature.Debtor, totalValue, decimal.Zero, model.Note, OperationType.ExchangeVoucher, voucherNumber, user, DateTime.Now);

            // account and paymentAccount are passed in that order, matching the debit and credit
            // lines written above. The (Guid) cast needs a current branch; a null CurrentBranchId
            // throws InvalidOperationException.
            var voucher = new Voucher(
              voucherNumber,
              VoucherType.Exchange,
              DateTime.Now,
              totalValue,
              totalValue,
              decimal.Zero,
              model.Note,
              accountDetails.Balance,
              null,
              null,
              account,
              paymentAccount,
              user,
              null,
              OperationType.ExchangeVoucher,
              voucherNumber.ToString(),
              (Guid)CurrentUser.CurrentBranchId
              );

            await UnitOfWork.Vouchers.AddAsync(voucher);

            // The log text fills Messages.ExchangeMessage with the total and the names of the
            // payment and debited accounts.
            await UnitOfWork.UserLogs.AddAsync(
                new UserLog(
                    _userId,
                    LogProcessType.Exchange,
                    string.Format(Messages.ExchangeMessage, "عمولة ", totalValue, paymentAccount.Name, account.Name)));


            // One commit stores the paid flags, both ledger lines, the voucher and the log
            // together.
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate(voucher.ToModel());
            //-------------
        }
        #endregion
        //----------------------------------
        #region Get->Default
        private async Task<AccountDetail> AddDenarWalletStampedDetailAsync(
          Account account,
          AccountNature nature,
          decimal debtor,
          decimal creditor,
          string note,
          OperationType operationType,
          int operationNumber,
          User user,
          DateTime operationDate)
        {
            // 1) تأكيد محفظة الدينار
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);

            // 2) حساب الرصيد الجديد
            decimal value = debtor + creditor;
            // The line number comes from GetMaxNumber for this account, and the balance from the
            // repository given the side and amount. Both callers pass zero on one side, so value
            // is the non-zero side: debtor 0 plus creditor 400 gives value 400 with nature
            // Creditor.
            int number = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);
            decimal balance = await UnitOfWork.AccountDetails.CalculateNewBalance(
                new CalculateBalanceModel
                {
                    AccountId = account.Id,
                    ProcessType = nature,
                    Value = value
                });

            // 3) إنشاء السطر
            var detail = new AccountDetail(
                number,
                debtor,
                creditor,
                note,
                operationType,
                operationNumber,
                balance,
                account,
                user,
                (Guid)CurrentUser.CurrentBranchId,
                operationDate
            );

            // 4) نسب السطر إلى المحفظة
            detail.SetWalletId(wallet.Id);
            
            // اعتماد الفرع النشط لهذا السطر عند غياب القسم
            if (detail.DepartmentId == null)
                detail.SetDepartmentId((Guid)CurrentUser.CurrentBranchId);

            // 5) حفظ السطر
            await UnitOfWork.AccountDetails.AddAsync(detail);

            // 6) نشر الحدث إذا كان Event Sourcing مفعلاً
            if (UnitOfWork.IsEventSourcingEnabled)
            {
                // Publishing runs only when event sourcing is on, and happens before ExchangeAsync
                // commits, so the publisher is handed the unit of work along with the detail and
                // its wallet.
                await WalletTransactionPublisher.PublishTransactionAsync(
                    detail,
                    wallet,
                    CurrentUser,
                    UnitOfWork);
            }

            // The detail is returned so ExchangeAsync can read its computed Balance for the
            // voucher.
            return detail;
        }
        #endregion
        //----------------------------------
    }
}
