/*
 * Posts and cancels transfer vouchers as double-entry account details and cash-session entries,
 * and serves the lookup data the voucher forms need. Each write method runs the same pipeline: the
 * permission and date guard, entity lookups with department ownership checks, a computed new
 * balance and a numbered AccountDetail for every affected account, then the voucher entity with
 * its event at a sequence number, and one UnitOfWork.CompleteAsync. Every AccountDetail passes
 * through AddWalletStampedDetailAsync before it is added. Exchange and receipt vouchers mirror
 * each other with the debtor and creditor sides swapped, and cancellation posts the opposite
 * sides. The inter-branch cash and inventory transfers post four rows, two stamped with each
 * department, against the account pair returned by the inter-branch resolver.
 */
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.TransferVouchers.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.TransferVouchers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.TransferVouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using FilterModel = IxdaLor.ERP.Core.Models.TransferVouchers.FilterModel;
using OutputModel = IxdaLor.ERP.Core.Models.TransferVouchers.OutputModel;
using static IxdaLor.ERP.Core.Shared.Common.ResponseTools;

namespace IxdaLor.ERP.Application.Business.TransferVouchers;

/// <summary>
/// Each instance builds its own validation object. The two services may be null, so the methods
/// that use them check for null before calling them.
/// </summary>
public class TransferVoucherBusiness : Business
{
    /// <summary>
    /// Built in the constructor from the same parameters. After IsCorrectAsync returns false, its
    /// Response holds the failure, and the public methods return that response unchanged.
    /// </summary>
    private readonly TransferVoucherValidation _validation;
    /// <summary>
    /// Null when not supplied. IndexAsync then searches with whatever DepartmentId the caller put
    /// on the filter.
    /// </summary>
    private readonly IDepartmentFilterService? _departmentFilterService;

    // Resolves (or creates) the pair of inter-branch accounts used by inter-branch transfers.
    private readonly IInterBranchAccountResolver? _interBranchAccountResolver;

    /// <summary>
    /// Both services default to null, so the class can be built from the parameters alone. The
    /// inter-branch write methods then return BadRequest instead of calling a missing resolver.
    /// </summary>
    public TransferVoucherBusiness(
        ApplicationParameters parameters,
        IDepartmentFilterService? departmentFilterService = null,
        IInterBranchAccountResolver? interBranchAccountResolver = null) : base(parameters)
    {
        _validation = new TransferVoucherValidation(parameters);
        _departmentFilterService = departmentFilterService;
        _interBranchAccountResolver = interBranchAccountResolver;
    }

    /// <summary>
    /// Loads the payment and treasury accounts and the value of GetMaxNumberAsync for the given
    /// voucher type, to fill a new-voucher form.
    /// </summary>
    public async Task<Response<PreLoadModel>> PreloadAsync(VoucherType type)
    {
        // The loaders check AddVoucher, not ViewVoucher. A caller without that permission gets the
        // validation's failure response and no data.
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
            return _validation.Response!;

        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.CustomModel, AsAccount.GetPaymentAndTreasuryAccounts);
        var maxNumber = await UnitOfWork.TransferVouchers.GetMaxNumberAsync(type);
        return Success(new PreLoadModel { PaymentAccounts = paymentAccounts, MaxNumber = maxNumber });
    }

    /// <summary>
    /// Works like PreloadAsync and adds the session's value, so the form opens with that session's
    /// amount.
    /// </summary>
    public async Task<Response<PreLoadSessionModel>> PreLoadSessionAsync(VoucherType type, Guid sessionId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
            return _validation.Response!;

        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.CustomModel, AsAccount.GetPaymentAndTreasuryAccounts);

        // The value comes from the session-details repository for the given session id and is
        // returned as the form amount.
        var sessionValue = await UnitOfWork.SessionDetails.GetSessionValueAsync(sessionId);

        await UnitOfWork.Banks.SearchAsync(AsBank.KeyValuePair, AsBank.IgnoreDeleted);

        var maxNumber = await UnitOfWork.TransferVouchers.GetMaxNumberAsync(type);
        return Success(new PreLoadSessionModel
        {
            PaymentAccounts = paymentAccounts,
            MaxNumber = maxNumber,
            Value = sessionValue
        });
    }

    /// <summary>
    /// Prefills a voucher from a claims-menu detail: the supplier account of the detail becomes the
    /// target and its value becomes the amount. Unlike the other loaders, it lists all active
    /// accounts, not only payment and treasury accounts.
    /// </summary>
    public async Task<Response<PreLoadSessionModel>> PreLoadClaimAsync(VoucherType type, Guid claimId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
            return _validation.Response!;

        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.CustomModel, AsAccount.GetActiveAccounts);

        var ClaimDetail = await UnitOfWork.ClaimsMenuDetails.FindAsync(claimId);
        // A missing claim detail ends the call with NotFound before the supplier account or the
        // voucher number is read.
        if (ClaimDetail == null)
            return Fail<PreLoadSessionModel>(ResponseState.NotFound, Messages.ClaimsMenusnotfound);


        var targetAccount = await UnitOfWork.Accounts.FindAsync(ClaimDetail.SupplierAccountId);

        // The supplier account id stored on the claim detail must still resolve to an account, or
        // the form cannot offer a target.
        if (targetAccount is null)

            return Fail<PreLoadSessionModel>(ResponseState.NotFound, Messages.AccountNotFound);


        var maxNumber = await UnitOfWork.TransferVouchers.GetMaxNumberAsync(type);

        // Math.Abs turns a stored value such as -250 into 250, so the form gets a positive amount
        // whatever the sign on the claim.
        return Success(new PreLoadSessionModel
        {
            PaymentAccounts = paymentAccounts,
            MaxNumber = maxNumber,
            Value = Math.Abs(ClaimDetail.Value),
            targetAccount = new KeyValuePair { Key = targetAccount.Id, Value = targetAccount.Name }
        });


    }

    /// <summary>
    /// Lists vouchers of one type that match the filter. When the department filter applies, it
    /// overwrites whatever DepartmentId the caller set on the model.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync(VoucherType type, FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewVoucher))
            return _validation.Response!;

        // Apply department filter if service is available and should apply
        if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
        {
            model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }

        // The IndexModel projection passed to SearchAsync shapes each row of the list.
        return Success(await UnitOfWork.TransferVouchers.SearchAsync(type, model, AsTransferVoucher.IndexModel));
    }

    /// <summary>
    /// Records an exchange voucher. The target account is debited with Value. When Paid is
    /// positive, the payment account is credited with Paid and the payment is logged in a cash
    /// session. Returns the target's new balance and the session id, which stays Guid.Empty when
    /// nothing was paid.
    /// </summary>
    public async Task<Response<(decimal TargetBalance, Guid SessionId)>> CreateExchangeAsync(InputModel model)
    {
        // ── Write-guards ──
        var guard = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, model.Date);
        // The guard checks the permission and the operation date. A non-null result is already a
        // failure response and is returned as is.
        if (guard is not null) return guard.Value;

        // Field validation runs after the guard, so a refused permission or date ends the call
        // before field errors are reported.
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddVoucher))
            return _validation.Response!;

        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
        if (targetAccount is null)
            return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.AccountNotFound);
        // The account must belong to a department the current user may write to. When it does not,
        // the out parameter carries the ready failure response.
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var targetDeptErr)) return targetDeptErr;

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (paymentAccount is null)
            return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.PaymentMethodNotFound);
        // The payment account gets the same ownership check even if Paid is zero, because the
        // voucher stores it in every case.
        if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var payDeptErr)) return payDeptErr;

        // The user entity itself is loaded because the AccountDetail and TransferVoucher
        // constructors take it, not only its id.
        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user is null)
            return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.CurrentUserNotFound);




        // Debtor nature with Value. CalculateNewBalance derives the target's balance after this
        // row from the account's existing details. The result is stored on the detail and on the
        // voucher, and it is the balance this method returns.
        var calculateBalanceModel = new CalculateBalanceModel
        {
            AccountId = targetAccount.Id,
            ProcessType = AccountNature.Debtor,
            Value = model.Value
        };

        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);


        // Rows are numbered per account. The highest number found for the target is passed to the
        // AccountDetail constructor, which numbers the new row from it.
        var targetMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
        // An exchange puts Value in the debtor column and zero in the creditor column. The branch
        // is the user's current branch, which must be set, or the null-forgiving .Value access
        // throws.
        var targetAccountDetail = new AccountDetail(targetMaxNumber, model.Value, decimal.Zero, Messages.PaidValueInExchangeTransferVoucher,
 OperationType.ExchangeTransferVoucher, model.Number, targetNewBalance, targetAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
        await AddWalletStampedDetailAsync(targetAccountDetail, targetAccount);
        Guid sessionId = Guid.Empty;
        // With Paid zero or negative, no payment row and no session entry are written, but the
        // voucher is still saved with the payment account. For example, Value 500 with Paid 0
        // posts only the 500 debit on the target.
        if (model.Paid > decimal.Zero)
        {
            // Creditor nature with Paid. The payment side is computed independently of the target,
            // so Value 500 with Paid 200 posts 500 on one account and 200 on the other.
            var calculatePaymentModel = new CalculateBalanceModel
            {
                AccountId = paymentAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.Paid
            };

            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculatePaymentModel);

            var paymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);
            // Paid goes in the creditor column, the opposite of the target row, and both rows
            // share the voucher number and message.
            var paymentAccountDetail = new AccountDetail(paymentMaxNumber, decimal.Zero, model.Paid, Messages.PaidValueInExchangeTransferVoucher,
                OperationType.ExchangeTransferVoucher, model.Number, paymentNewBalance, paymentAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
            await AddWalletStampedDetailAsync(paymentAccountDetail, paymentAccount);

            // Logs the paid amount in the caller's session, or in a new session when SessionId is
            // empty. The id returned here goes back to the caller.
            sessionId = await AddTransferVoucherToSessionAsync(model, paymentAccount);
        }


        // The voucher keeps the target's new balance computed above, along with the model's Value,
        // Paid and Note.
        var TransferVoucher = new Core.Entities.TransferVouchers.TransferVoucher(model.Number, model.Type, model.Date, model.Value, model.Paid, model.Note, targetNewBalance, targetAccount, paymentAccount, user);
        await UnitOfWork.TransferVouchers.AddAsync(TransferVoucher);
        // The created event is persisted at sequence 1, and the entity's sequence is then set to
        // 1. A later cancellation takes NextSequence from that value.
        await TransferVoucher.ToCreatedDto().PersistAsync(TransferVoucher.Id, 1L, CurrentUser, UnitOfWork);
        TransferVoucher.SetSequence(1L);

        // This single call saves the account details, the session, the voucher and the event
        // together. Every early return above happens before it.
        await UnitOfWork.CompleteAsync();
        return SuccessCreate((targetNewBalance, sessionId));
    }

    /// <summary>
    /// Receipt counterpart of CreateExchangeAsync: the target is credited with Value and the
    /// payment account is debited with Paid. It can also mark a closed session as transferred.
    /// </summary>
    public async Task<Response<(decimal TargetBalance, Guid SessionId)>> CreateReceiveAsync(InputModel model)
    {
        // ── Write-guards ──
        var guard = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, model.Date);
        if (guard is not null) return guard.Value;

        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddVoucher))
            return _validation.Response!;

        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
        if (targetAccount is null)
            return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.AccountNotFound);
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var recvTargetDeptErr)) return recvTargetDeptErr;

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (paymentAccount is null)
            return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.PaymentMethodNotFound);
        if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out var recvPayDeptErr)) return recvPayDeptErr;

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user is null)
            return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.CurrentUserNotFound);

        

        // Creditor nature here, the reverse of the exchange path, so the same Value moves the
        // target's balance the other way.
        var calculateBalanceModel = new CalculateBalanceModel
        {
            AccountId = targetAccount.Id,
            ProcessType = AccountNature.Creditor,
            Value = model.Value
        };

        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculateBalanceModel);


        var targetMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
        // A receipt puts Value in the creditor column. The row uses the receipt operation type and
        // the receipt message.
        var targetAccountDetail = new AccountDetail(targetMaxNumber, decimal.Zero, model.Value, Messages.PaidValueInReciveTransferVoucher,
 OperationType.ReceiptTransferVoucher, model.Number, targetNewBalance, targetAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
        await AddWalletStampedDetailAsync(targetAccountDetail, targetAccount);
        var sessionId = Guid.Empty;
        if (model.Paid > decimal.Zero)
        {
            var calculatePaymentModel = new CalculateBalanceModel
            {
                AccountId = paymentAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Paid
            };

            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calculatePaymentModel);

            var paymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);
            // Paid goes in the debtor column of the payment account, the mirror of the exchange
            // payment row.
            var paymentAccountDetail = new AccountDetail(paymentMaxNumber, model.Paid, decimal.Zero, Messages.PaidValueInReciveTransferVoucher,
                OperationType.ReceiptTransferVoucher, model.Number, paymentNewBalance, paymentAccount, user, CurrentUser.CurrentBranchId!.Value, model.Date);
            await AddWalletStampedDetailAsync(paymentAccountDetail, paymentAccount);

            sessionId = await AddTransferVoucherToSessionAsync(model, paymentAccount);
        }

        // A non-empty TransfaredSessionId marks that session as transferred. The session must
        // already be closed, meaning EndDate is set, and must not have been transferred before.
        if (model.TransfaredSessionId != Guid.Empty)
        {
            var curentSession = await UnitOfWork.Sessions.FindAsync(model.TransfaredSessionId);
            // Both failures here use NotFound as the state. They return after the account details
            // and the session entry were added, but before CompleteAsync is called.
            if (curentSession.EndDate == null)
                return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.SessionIsNotClosed);

            if (curentSession.IsTransfer)
                return Fail<(decimal, Guid)>(ResponseState.NotFound, Messages.ThisSessionIsIsTransferedBefor);

            // After Transfer(), a second receipt that names the same session fails at the
            // IsTransfer check.
            curentSession.Transfer();

        }

        var TransferVoucher = new Core.Entities.TransferVouchers.TransferVoucher(model.Number, model.Type, model.Date, model.Value, model.Paid, model.Note, targetNewBalance, targetAccount, paymentAccount, user);
        await UnitOfWork.TransferVouchers.AddAsync(TransferVoucher);
        await TransferVoucher.ToCreatedDto().PersistAsync(TransferVoucher.Id, 1L, CurrentUser, UnitOfWork);
        TransferVoucher.SetSequence(1L);


        await UnitOfWork.CompleteAsync();
        return SuccessCreate((targetNewBalance, sessionId));
    }



    /// <summary>
    /// Adds the paid amount as a session detail. With a SessionId, the detail is appended to that
    /// session and its id is returned. With Guid.Empty, a new session is built for the current user
    /// and current branch with decimal.Zero as its amount, and the new id is returned.
    /// </summary>
    private async Task<Guid> AddTransferVoucherToSessionAsync(InputModel model, Core.Entities.AccountingComponent.BonodAccount.Account paymentAccount)
    {
        if (model.SessionId != Guid.Empty)
        {
            // The operation type follows the voucher type: Exchange maps to
            // ExchangeTransferVoucher, and any other type maps to ReceiptTransferVoucher.
            await UnitOfWork.SessionDetails.AddAsync(new Core.Entities.Sessions.SessionDetail(
                model.SessionId !, paymentAccount.Id,
                model.Type == VoucherType.Exchange ? OperationType.ExchangeTransferVoucher : OperationType.ReceiptTransferVoucher, model.Paid, model.Number
                ));

            return model.SessionId;
        }
        var session = new Core.Entities.Sessions.Session(CurrentUser.Id, decimal.Zero, CurrentUser.CurrentBranchId!.Value);
        // The detail is attached through the new session's collection rather than the
        // SessionDetails repository, so it is added together with the session below.
        session.SessionDetails.Add(new Core.Entities.Sessions.SessionDetail( session.Id,paymentAccount.Id,
            model.Type == VoucherType.Exchange ? OperationType.ExchangeTransferVoucher : OperationType.ReceiptTransferVoucher, model.Paid, model.Number
            ));

        await UnitOfWork.Sessions.AddAsync(session);
        return session. Id ;
    }



    /// <summary>
    /// Searches active accounts by name and returns key/value pairs. Like the other form helpers,
    /// it is guarded by AddVoucher.
    /// </summary>
    public async Task<Response<IEnumerable<KeyValuePair>>> SearchAccountsAsync(string accountName)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
            return _validation.Response!;

        return Success(await UnitOfWork.Accounts.GetAccountsAsync(accountName, AsAccount.KeyVal, AsAccount.GetActiveAccounts));
    }

    /// <summary>
    /// Returns the same GetMaxNumberAsync value that the preload methods include, so the number
    /// field can be refreshed alone.
    /// </summary>
    public async Task<Response<int>> GetTransferVoucherNumberAsync(VoucherType type)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
            return _validation.Response!;

        return Success(await UnitOfWork.TransferVouchers.GetMaxNumberAsync(type));
    }

    /// <summary>
    /// Returns only the id when the voucher exists, and NotFound otherwise. The true argument is
    /// passed through to the repository's FindAsync.
    /// </summary>
    public async Task<Response<Guid>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewVoucher))
            return _validation.Response!;

        var t = await UnitOfWork.TransferVouchers.FindAsync(id, true);
        if (t == null)
            return Fail<Guid>(ResponseState.NotFound, Messages.TransferVoucherNotFound);
        return Success(t.Id);
    }


    /// <summary>
    /// Cancels a voucher by posting the opposite rows on its target and payment accounts, marking
    /// it cancelled and logging the reversal in a session. Returns the id of the session that
    /// received the reversal entry.
    /// </summary>
    public async Task<Response<Guid>> CancelTransferVoucherAsync(Guid id, Guid sessionId, Guid userId)
    {
        // No date is passed to the guard here, unlike the create paths, which pass the voucher
        // date.
        var guard = await EnsurePreconditionsAsync(EnumPermission.DeleteVoucher, null);
        if (guard is not null) return guard.Value;

        // The loaded voucher must carry TargetAccount and PaymentAccount, because both are used as
        // entities further down.
        var transferVoucher = await UnitOfWork.TransferVouchers.GetAccountByVoutcherIdAsync(id);
        if (transferVoucher is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.TransferVoucherNotFound);

        if (!WriteGuard.CheckOwnership(transferVoucher.DepartmentId, out var recvTargetDeptErr)) return recvTargetDeptErr;

        // IsCancel is set by Modify(true) further down, so this check stops the same amounts from
        // being reversed twice.
        if (transferVoucher.IsCancel)
            return Fail<Guid>(ResponseState.BadRequest, Messages.CannotCancelTransferVoucher);

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.UserNotFound);


        // Reverses the target side. An exchange had debited the target, so cancelling credits
        // Value. A receipt had credited it, so cancelling debits it. For example, an exchange of
        // 500 gets a 500 creditor row here.
        var targetCancelBalanceModel = new CalculateBalanceModel
        {
            AccountId = transferVoucher.TargetAccountId,
            ProcessType = transferVoucher.Type == VoucherType.Exchange ? AccountNature.Creditor : AccountNature.Debtor,
            Value = transferVoucher.Value
        };

        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(targetCancelBalanceModel);


        var targetMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(transferVoucher.TargetAccount.Id);
        // The debtor and creditor columns are chosen by the same voucher-type test as the balance
        // nature above, so the column always matches the nature used for the new balance.
        var targetAccountDetail = new AccountDetail(targetMaxNumber, transferVoucher.Type == VoucherType.Exchange ? decimal.Zero : transferVoucher.Value
  , transferVoucher.Type == VoucherType.Exchange ? transferVoucher.Value : decimal.Zero
  , Messages.CancelVocher,
 transferVoucher.Type == VoucherType.Exchange ? OperationType.ExchangeTransferVoucher : OperationType.ReceiptTransferVoucher, transferVoucher.Number, targetNewBalance, transferVoucher.TargetAccount, user, CurrentUser.CurrentBranchId!.Value, transferVoucher.Date);
        await AddWalletStampedDetailAsync(targetAccountDetail, transferVoucher.TargetAccount);


        // The payment reversal uses Paid, not Value. An exchange with Value 500 and Paid 200 gets
        // a 200 debit on the payment account. This row is posted even when Paid is zero.
        var paymentCancelBalanceModel = new CalculateBalanceModel
        {
            AccountId = transferVoucher.PaymentAccountId,
            ProcessType = transferVoucher.Type == VoucherType.Exchange ? AccountNature.Debtor : AccountNature.Creditor,
            Value = transferVoucher.Paid
        };

        var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentCancelBalanceModel);


        var paymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(transferVoucher.PaymentAccount.Id);
        var paymentAccountDetail = new AccountDetail(paymentMaxNumber, transferVoucher.Type == VoucherType.Exchange ? transferVoucher.Paid : decimal.Zero
, transferVoucher.Type == VoucherType.Exchange ? decimal.Zero : transferVoucher.Paid
, Messages.CancelVocher,
 transferVoucher.Type == VoucherType.Exchange ? OperationType.ExchangeTransferVoucher : OperationType.ReceiptTransferVoucher, transferVoucher.Number, paymentNewBalance, transferVoucher.PaymentAccount, user, CurrentUser.CurrentBranchId!.Value, transferVoucher.Date);
        await AddWalletStampedDetailAsync(paymentAccountDetail, transferVoucher.PaymentAccount);
        // Marks the voucher cancelled only after both reversal rows have been added.
        transferVoucher.Modify(true);

        Guid transferedSessionId;

        // Same session rule as AddTransferVoucherToSessionAsync, but with the cancel operation
        // types. A new session uses the loaded user's id.
        if (sessionId != Guid.Empty)
        {
            await UnitOfWork.SessionDetails.AddAsync(new Core.Entities.Sessions.SessionDetail(
                sessionId, transferVoucher.PaymentAccount.Id,
                transferVoucher.Type == VoucherType.Exchange ? OperationType.CancelExchangeTransferVoucher : OperationType.CancelReceiptTransferVoucher, transferVoucher.Paid, transferVoucher.Number
                ));

            transferedSessionId = sessionId;
        }
        else
        {
            var session = new Core.Entities.Sessions.Session(user.Id, decimal.Zero, CurrentUser.CurrentBranchId!.Value);
            session.SessionDetails.Add(new Core.Entities.Sessions.SessionDetail(
                session.Id, transferVoucher.PaymentAccount.Id,
                transferVoucher.Type == VoucherType.Exchange ? OperationType.CancelExchangeTransferVoucher : OperationType.CancelReceiptTransferVoucher, transferVoucher.Paid, transferVoucher.Number
                ));

            await UnitOfWork.Sessions.AddAsync(session);
            transferedSessionId = session.Id;
        }

        // The cancelled event takes NextSequence, so it follows the created event written at
        // sequence 1.
        await transferVoucher.ToCancelledDto().PersistAsync(transferVoucher.Id, transferVoucher.NextSequence(), CurrentUser, UnitOfWork);

        await UnitOfWork.CompleteAsync();
        // Returns the session id of the reversal with a fixed success message.
        return Success(transferedSessionId, "تم إلغاء الواصل بنجاح");
    }

    /// <summary>
    /// Preloads the inter-branch transfer form: the payment and treasury accounts of the
    /// current branch, the other departments available as targets (the current one excluded)
    /// and the next voucher number.
    /// </summary>
    public async Task<Response<InterBranchPreLoadModel>> PreloadInterBranchTransferAsync()
    {
        // The inter-branch methods check the InterBranchTransfer permission directly on the
        // current user instead of through the validation object.
        if (!CurrentUser.HasPermission(EnumPermission.InterBranchTransfer))
            return Fail<InterBranchPreLoadModel>(ResponseState.Forbidden, Messages.DontHavePermission);

        var sourceAccounts = await UnitOfWork.Accounts.GetAccountsAsync(
            null,
            AsAccount.CustomModel,
            AsAccount.GetPaymentAndTreasuryAccounts);

        var allDepartments = await UnitOfWork.Departments.GetAllAsync();
        // With no current branch, the id falls back to Guid.Empty, so the filter below excludes no
        // department.
        var currentBranchId = CurrentUser.CurrentBranchId ?? Guid.Empty;

        var availableTargets = allDepartments
            .Where(d => d.Id != currentBranchId)
            .Select(d => new KeyValuePair { Key = d.Id, Value = d.Name })
            .ToList();

        // Numbers come from the Exchange sequence because inter-branch vouchers are saved with
        // VoucherType.Exchange.
        var maxNumber = await UnitOfWork.TransferVouchers.GetMaxNumberAsync(VoucherType.Exchange);

        return Success(new InterBranchPreLoadModel
        {
            SourceAccounts = sourceAccounts,
            AvailableTargetDepartments = availableTargets,
            MaxNumber = maxNumber
        });
    }

    /// <summary>
    /// Returns the treasury and payment accounts of the chosen target department.
    /// </summary>
    public async Task<Response<List<KeyValuePair>>> GetTargetDepartmentAccountsAsync(Guid targetDepartmentId)
    {
        if (!CurrentUser.HasPermission(EnumPermission.InterBranchTransfer))
            return Fail<List<KeyValuePair>>(ResponseState.Forbidden, Messages.DontHavePermission);

        // Queries by department id alone, so the form can list accounts of a department other than
        // the current one.
        var accounts = await UnitOfWork.Accounts
            .GetTreasuryAndPaymentAccountsForDepartmentAsync(targetDepartmentId);
        return Success(accounts);
    }

    /// <summary>
    /// Creates a money transfer between two departments. Four account details are posted:
    /// the source account is credited and the source inter-branch account debited (source
    /// department), the target account is debited and the target inter-branch account
    /// credited (target department). The voucher is saved with its created event.
    /// </summary>
    public async Task<Response<Guid>> CreateInterBranchTransferAsync(InterBranchTransferInputModel model)
    {
        // 1) Permission
        var guard = await EnsurePreconditionsAsync(EnumPermission.InterBranchTransfer, model.Date);
        if (guard is not null) return guard.Value;

        // Without a resolver, the transfer is refused with BadRequest before any lookup or
        // posting.
        if (_interBranchAccountResolver is null)
            return Fail<Guid>(ResponseState.BadRequest, "InterBranchAccountResolver service غير مُسجَّل في DI.");

        // 2) Validation métier
        if (model.Value <= 0m)
            return Fail<Guid>(ResponseState.BadRequest, Messages.ValueMustBeGreatherThanZero);
        // A zero or negative value and a transfer to the same department are both rejected before
        // any entity is read.
        if (model.SourceDepartmentId == model.TargetDepartmentId)
            return Fail<Guid>(ResponseState.BadRequest, Messages.InterBranchSameDepartmentNotAllowed);
        // The source must be the department WriteGuard operates in, so a transfer can only be
        // started from the sending side.
        if (model.SourceDepartmentId != WriteGuard.OperationDepartmentId)
            return Fail<Guid>(ResponseState.Forbidden, Messages.CrossDepartmentOperationNotAllowed);

        var sourceAccount = await UnitOfWork.Accounts.FindAsync(model.SourceAccountId);
        if (sourceAccount is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.AccountNotFound);
        if (!WriteGuard.CheckOwnership(sourceAccount.DepartmentId, out var srcDeptErr)) return srcDeptErr;

        var targetDepartment = await UnitOfWork.Departments.FindAsync(model.TargetDepartmentId);
        if (targetDepartment is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.DepartmentNotFound);

        // A picked target account must belong to the target department; otherwise the
        // default treasury account of the target department is used.
        Core.Entities.AccountingComponent.BonodAccount.Account targetAccount;
        // The across-branches lookup is needed because the target account belongs to another
        // department. Its department is then compared with the target explicitly.
        if (model.TargetAccountId is { } pickedAccountId)
        {
            var fetched = await UnitOfWork.Accounts.FindAcrossBranchesAsync(pickedAccountId);
            if (fetched is null || fetched.DepartmentId != model.TargetDepartmentId)
                return Fail<Guid>(ResponseState.NotFound, Messages.AccountNotFound);
            targetAccount = fetched;
        }
        else
        {
            var fallback = await UnitOfWork.Accounts.FindDefaultTreasuryAsync(model.TargetDepartmentId);
            if (fallback is null)
                return Fail<Guid>(ResponseState.NotFound, Messages.AccountNotFound);
            targetAccount = fallback;
        }

        // 3) Resolver courant des inter-accounts.
        var (sourceInterAccount, targetInterAccount) = await _interBranchAccountResolver!
            .EnsureAccountPairAsync(
                sourceDepartmentId: model.SourceDepartmentId,
                targetDepartmentId: model.TargetDepartmentId,
                cancellationToken: default);

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // Without a note, a fixed title is used for the voucher and for all four rows.
        var note = model.Note ?? Titles.InterBranch;

        // ── 4) 4 AccountDetails ──

        // ROW 1 — OUTGOING side 1 : crédite la caisse source (sortie d'argent).
        var row1CalcModel = new CalculateBalanceModel
        {
            AccountId = sourceAccount.Id,
            ProcessType = AccountNature.Creditor,
            Value = model.Value
        };
        // Row 1 uses the local balance and numbering calls because the source account belongs to
        // the current department. Rows 2 to 4 use the across-branches calls with an explicit
        // department. For Value 1,000, rows 1 and 2 are a 1,000 credit and a 1,000 debit in the
        // source, and rows 3 and 4 are a 1,000 debit and a 1,000 credit in the target.
        var sourceCrBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(row1CalcModel);
        var sourceRow1MaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(sourceAccount.Id);
        var sourceRow1 = new AccountDetail(sourceRow1MaxNumber, decimal.Zero, model.Value, note,
            OperationType.InterBranchTransfer, model.Number, sourceCrBalance, sourceAccount, user,
            model.SourceDepartmentId, model.Date);
        await AddWalletStampedDetailAsync(sourceRow1, sourceAccount);

        // ROW 2 — OUTGOING side 2 : débite l'inter-account source, stampée avec SourceDepartmentId.
        var sourceInterDrBalance = await UnitOfWork.AccountDetails.CalculateNewBalanceAcrossBranchesAsync(
            new CalculateBalanceModel
            {
                AccountId = sourceInterAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Value
            },
            model.SourceDepartmentId);

        // The inter-account's row number is read within the source department, so each department
        // keeps its own numbering on that account.
        var sourceRow2MaxNumber = await UnitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(
            sourceInterAccount.Id, model.SourceDepartmentId);
        var sourceRow2 = new AccountDetail(sourceRow2MaxNumber, model.Value, decimal.Zero, note,
            OperationType.InterBranchTransfer, model.Number, sourceInterDrBalance, sourceInterAccount, user,
            model.SourceDepartmentId,
            model.Date);
        await AddWalletStampedDetailAsync(sourceRow2, sourceInterAccount);

        // ROW 3 — INCOMING side 1 : débite la caisse cible (entrée d'argent), stampée avec TargetDepartmentId.
        var targetDrBalance = await UnitOfWork.AccountDetails.CalculateNewBalanceAcrossBranchesAsync(
            new CalculateBalanceModel
            {
                AccountId = targetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Value
            },
            model.TargetDepartmentId);

        // Row 3 is stamped with the target department even though the operation runs in the
        // source. Its balance and number come from the target department's rows.
        var targetDrMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(
            targetAccount.Id, model.TargetDepartmentId);
        var targetRow3 = new AccountDetail(targetDrMaxNumber, model.Value, decimal.Zero, note,
            OperationType.InterBranchTransfer, model.Number, targetDrBalance, targetAccount, user,
            model.TargetDepartmentId,
            model.Date);
        await AddWalletStampedDetailAsync(targetRow3, targetAccount);

        // ROW 4 — INCOMING side 2 : crédite l'inter-account cible, stampée avec TargetDepartmentId.
        var targetInterCrBalance = await UnitOfWork.AccountDetails.CalculateNewBalanceAcrossBranchesAsync(
            new CalculateBalanceModel
            {
                AccountId = targetInterAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.Value
            },
            model.TargetDepartmentId);

        // Row 4 is numbered within the target department, like row 3.
        var targetInterCrMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(
            targetInterAccount.Id, model.TargetDepartmentId);
        var targetRow4 = new AccountDetail(targetInterCrMaxNumber, decimal.Zero, model.Value, note,
            OperationType.InterBranchTransfer, model.Number, targetInterCrBalance, targetInterAccount, user,
            model.TargetDepartmentId,
            model.Date);
        await AddWalletStampedDetailAsync(targetRow4, targetInterAccount);

        // ── Voucher head ──
        var voucher = new Core.Entities.TransferVouchers.TransferVoucher(
            model.Number, VoucherType.Exchange, model.Date, model.Value, model.Value, note,
            sourceCrBalance, targetAccount, sourceAccount, user);
        // The voucher is saved as an Exchange with Paid equal to Value and with the source's new
        // balance. Its department is the source, and the kind and target department go into the
        // inter-branch metadata.
        voucher.SetDepartmentId(model.SourceDepartmentId);
        voucher.SetInterBranchMetadata(model.Kind, model.TargetDepartmentId);
        await UnitOfWork.TransferVouchers.AddAsync(voucher);

        // ── Event payload ──
        await voucher.ToCreatedDto().PersistAsync(voucher.Id, 1L, CurrentUser, UnitOfWork);
        // Same event and sequence rule as the other create paths: the created event is written at
        // 1 and the sequence starts at 1.
        voucher.SetSequence(1L);

        await UnitOfWork.CompleteAsync();
        return SuccessCreate(voucher.Id);
    }

    /// <summary>
    /// Inter-branch inventory transfer. For each item the source inventory details are
    /// consumed in the order returned by the repository, and a mirror detail (same purchase
    /// price, expiry and state, source = transferring) is added to the target inventory.
    /// An OUT item movement is recorded in the source department and an IN movement in the
    /// target department. The total cost is then posted in four account details on the
    /// purchases account and the paired inter-branch accounts.
    /// </summary>
    public async Task<Response<Guid>> CreateInterBranchInventoryTransferAsync(InterBranchInventoryTransferInputModel model)
    {
        // ── 1) Permissions & basic validation ──
        var guard = await EnsurePreconditionsAsync(EnumPermission.InterBranchTransfer, model.Date);
        if (guard is not null) return guard.Value;

        if (_interBranchAccountResolver is null)
            return Fail<Guid>(ResponseState.BadRequest, "InterBranchAccountResolver service غير مُسجَّل في DI.");

        // A null or empty item list is rejected with the value message before any inventory is
        // read.
        if (model.Items is null || model.Items.Count == 0)
            return Fail<Guid>(ResponseState.BadRequest, Messages.ValueMustBeGreatherThanZero);

        if (model.SourceDepartmentId == model.TargetDepartmentId)
            return Fail<Guid>(ResponseState.BadRequest, Messages.InterBranchSameDepartmentNotAllowed);

        if (model.SourceDepartmentId != WriteGuard.OperationDepartmentId)
            return Fail<Guid>(ResponseState.Forbidden, Messages.CrossDepartmentOperationNotAllowed);

        // The source inventory must exist and belong to the writable department. The target
        // inventory is resolved separately below.
        var sourceInventory = await UnitOfWork.Inventory.FindAsync(model.SourceInventoryId);
        if (sourceInventory is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.InventoryNotFound);
        if (!WriteGuard.CheckOwnership(sourceInventory.DepartmentId, out var srcDeptErr)) return srcDeptErr;

        // A picked target inventory must belong to the target department; otherwise the
        // first inventory of the target department is used.
        Core.Entities.Inventory targetInventory;
        if (model.TargetInventoryId is { } pickedInventoryId)
        {
            var fetched = await UnitOfWork.Inventory.FindAcrossBranchesAsync(pickedInventoryId);
            if (fetched is null || fetched.DepartmentId != model.TargetDepartmentId)
                return Fail<Guid>(ResponseState.NotFound, Messages.InventoryNotFound);
            targetInventory = fetched;
        }
        else
        {
            var fallback = await UnitOfWork.Inventory.FindFirstByDepartmentAsync(model.TargetDepartmentId);
            if (fallback is null)
                return Fail<Guid>(ResponseState.NotFound, Messages.InventoryNotFound);
            targetInventory = fallback;
        }

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // ── 2) Per transfer item: selection from source branch ──
        var voucherItems = new List<Core.Entities.TransferVouchers.TransferVoucherItem>();
        decimal totalCost = 0;

        // Track running on-hand per item for ItemMovements (both out in source, in in target)
        var runningOnHand = new Dictionary<Guid, decimal>();

        // Items are handled in input order. A failing item returns at once, after earlier items'
        // decrements, mirror details and movements were already added, but before CompleteAsync.
        foreach (var itemInput in model.Items)
        {
            var imu = await UnitOfWork.ItemMeasureUnit.FindAsync(itemInput.ItemMeasureUnitId);
            if (imu is null)
                return Fail<Guid>(ResponseState.NotFound, Messages.ItemMeasureunitnotfound);

            // Converts the entered quantity into base units. For example, 3 of a measure unit that
            // holds 12 requires 36.
            decimal requiredQuantity = itemInput.Quantity * imu.Quantity;

            var sourceDetails = await UnitOfWork.InventoryDetails
                .GetByItemId(model.SourceInventoryId, imu.ItemId);

            if (sourceDetails is null || !sourceDetails.Any())
                return Fail<Guid>(ResponseState.Unacceptable, string.Format(Messages.ItemQuantityNotAvailable, imu.Item?.Name));

            decimal weightedCostSum = 0;
            decimal totalQtyMoved = 0;

            // Consumes source details in the order returned. With 10 required and details of 4 at
            // 3.00 and 8 at 5.00, it takes 4 and then 6. That gives a cost sum of 42 and 10 moved,
            // and leaves 2 in the second detail.
            foreach (var detail in sourceDetails)
            {
                if (requiredQuantity <= 0) break;
                // Details with nothing available are skipped, and the loop continues to the next
                // one.
                if (detail.AvailableQuantity <= 0) continue;

                decimal qtyToMove = Math.Min(detail.AvailableQuantity, requiredQuantity);

                // Reduce source detail
                detail.DecrementQuantity(qtyToMove);
                // The cost uses each detail's own purchase price, so lots at different prices add
                // up separately.
                weightedCostSum += qtyToMove * detail.PurchasePrice;
                totalQtyMoved += qtyToMove;
                requiredQuantity -= qtyToMove;

                // Create mirror in target: same PurchasePrice, expiry and state.
                // Source differs: InventorySource.Transferring.
                var mirrorDetail = new Core.Entities.InventoryDetails.InventoryDetail(
                    targetInventory,
                    imu.ItemId,
                    qtyToMove,
                    detail.PurchasePrice,
                    detail.PurchaseExpenses,
                    detail.ItemExpiryDate,
                    detail.State,
                    detail.PurchaseOutReduction,
                    Core.Models.Enums.InventoryDetails.InventorySource.Transfer);

                // Each consumed slice gets its own target detail, so the target keeps the per-lot
                // prices and expiry dates instead of one merged lot.
                await UnitOfWork.InventoryDetails.AddAsync(mirrorDetail);
            }

            // Validate: ensure we moved the full required quantity
            if (requiredQuantity > 0)
            {
                // Reached when all source details together hold less than required. In that case,
                // CompleteAsync is never reached for this call.
                return Fail<Guid>(ResponseState.Unacceptable,
                    string.Format(Messages.ItemQuantityNotAvailable, imu.Item?.Name));
            }

            // Weighted average purchase price of the moved quantity
            decimal weightedAverage = totalQtyMoved > 0 ? weightedCostSum / totalQtyMoved : 0;
            // The average is the cost per base unit moved, 42 / 10 = 4.2 in the example. totalCost
            // adds the full cost sum, not the average.
            totalCost += weightedCostSum;

            // Add to voucher items
            voucherItems.Add(new Core.Entities.TransferVouchers.TransferVoucherItem(
                imu, itemInput.Quantity, weightedAverage, null));

            // ── ItemMovements: OUT in source, IN in target ──
            var beforeOnHand = runningOnHand.GetValueOrDefault(imu.ItemId);
            // The first time an item appears, its on-hand comes from the global query. A later
            // line with the same item reuses the stored figure, and ContainsKey tells a stored
            // zero apart from a missing entry.
            if (beforeOnHand == 0 && !runningOnHand.ContainsKey(imu.ItemId))
            {
                // Read fallback: query actual on-hand before this movement
                beforeOnHand = await UnitOfWork.InventoryDetails
                    .GetGlobalOnHandBaseQuantityAsync(imu.ItemId);
            }
            // Same base quantity as requiredQuantity had before the loop consumed it.
            decimal baseQty = itemInput.Quantity * imu.Quantity;

            // Source OUT movement
            var sourceOut = new Core.Entities.ItemComponent.ItemMovements.ItemMovement(
                imu, itemInput.Quantity, $"InterBranch[{model.TargetDepartmentId}]",
                Core.Models.Enum.ItemMovements.ItemMovementType.InterBranchTransferOut,
                model.Number, weightedCostSum, model.SourceDepartmentId);
            // The OUT movement goes from the on-hand before the transfer to that figure minus the
            // base quantity, for example from 50 to 14 for 36 base units. Its name embeds the
            // target department's id.
            sourceOut.SetBalances(beforeOnHand, beforeOnHand - baseQty);
            await UnitOfWork.ItemMovements.AddAsync(sourceOut);

            // Target IN movement — name says source dept for audit traceability
            var targetIn = new Core.Entities.ItemComponent.ItemMovements.ItemMovement(
                imu, itemInput.Quantity, $"InterBranch[{model.SourceDepartmentId}]",
                Core.Models.Enum.ItemMovements.ItemMovementType.InterBranchTransferIn,
                model.Number, weightedCostSum, model.TargetDepartmentId);
            // The IN movement takes the same two figures in reverse order, and both movements
            // carry the item's full cost sum.
            targetIn.SetBalances(beforeOnHand - baseQty, beforeOnHand);
            await UnitOfWork.ItemMovements.AddAsync(targetIn);

            // Records the before figure under the item id, so a repeated item skips the global
            // query.
            runningOnHand[imu.ItemId] = beforeOnHand;
        }

        // ── 3) Balance rows at total cost ──
        if (totalCost <= 0)
            return Fail<Guid>(ResponseState.BadRequest, Messages.ValueMustBeGreatherThanZero);

        // The account for the cost rows is fetched by a fixed account number. If it is missing,
        // the call ends with NotFound before the resolver is called.
        var purchasesAccount = await UnitOfWork.Accounts.GetByNumberAsync("40400001");
        if (purchasesAccount is null)
            return Fail<Guid>(ResponseState.NotFound, Messages.AccountNotFound);

        // Resolve paired inter-accounts
        var (sourceInterAccount, targetInterAccount) = await _interBranchAccountResolver!
            .EnsureAccountPairAsync(
                sourceDepartmentId: model.SourceDepartmentId,
                targetDepartmentId: model.TargetDepartmentId,
                cancellationToken: default);

        // Without a note, a fixed title is used for all four cost rows and the voucher.
        var note = model.Note ?? Titles.InterBranchTransferOut;

        // ── SOURCE branch balance rows ──

        // Row 1: purchases account credited with totalCost in the source department
        await CreateInterBranchAccountDetailAsync(purchasesAccount, totalCost, isDebtor: false,
            model.SourceDepartmentId, model.Number, user, note, useAcrossBranches: false,
            operationDate: model.Date);

        // Row 2: source inter-account debited with totalCost
        await CreateInterBranchAccountDetailAsync(sourceInterAccount, totalCost, isDebtor: true,
            model.SourceDepartmentId, model.Number, user, note, useAcrossBranches: true,
            operationDate: model.Date);

        // ── TARGET branch balance rows ──

        // Row 3: purchases account debited with totalCost in the target department
        await CreateInterBranchAccountDetailAsync(purchasesAccount, totalCost, isDebtor: true,
            model.TargetDepartmentId, model.Number, user, note, useAcrossBranches: true,
            operationDate: model.Date);

        // Row 4: target inter-account credited with totalCost
        await CreateInterBranchAccountDetailAsync(targetInterAccount, totalCost, isDebtor: false,
            model.TargetDepartmentId, model.Number, user, note, useAcrossBranches: true,
            operationDate: model.Date);

        // ── Voucher head ──
        var voucher = new Core.Entities.TransferVouchers.TransferVoucher(
            model.Number, VoucherType.Exchange, model.Date, totalCost, totalCost,
            note, decimal.Zero, targetInterAccount, sourceInterAccount, user);
        // Value and Paid are both the total cost, and the balance is zero. The inter-branch
        // accounts stand as target and payment, and the kind is always Cash on this path.
        voucher.SetDepartmentId(model.SourceDepartmentId);
        voucher.SetInterBranchMetadata(Core.Models.Enums.Vouchers.TransferKind.Cash, model.TargetDepartmentId);

        // The per-item lines collected in the loop are attached before the voucher is added to the
        // repository.
        foreach (var item in voucherItems)
            voucher.Items.Add(item);

        await UnitOfWork.TransferVouchers.AddAsync(voucher);

        // ── Event: voucher created ──
        await voucher.ToCreatedDto().PersistAsync(voucher.Id, 1L, CurrentUser, UnitOfWork);
        voucher.SetSequence(1L);

        await UnitOfWork.CompleteAsync();
        return SuccessCreate(voucher.Id);
    }

    /// <summary>
    /// Creates an AccountDetail for an inter-branch transfer balance row, using the
    /// cross-branch balance and numbering queries when <paramref name="useAcrossBranches"/> is set.
    /// </summary>
    private async Task CreateInterBranchAccountDetailAsync(
        Core.Entities.AccountingComponent.BonodAccount.Account account,
        decimal value,
        bool isDebtor,
        Guid departmentId,
        int operationNumber,
        Core.Entities.User user,
        string note,
        bool useAcrossBranches,
        DateTime operationDate)
    {
        // Debtor puts the value in the debtor column and zero in the creditor column, and creditor
        // does the reverse. For example, 42 with isDebtor true gives debtor 42 and creditor 0.
        var calcModel = new CalculateBalanceModel
        {
            AccountId = account.Id,
            ProcessType = isDebtor ? AccountNature.Debtor : AccountNature.Creditor,
            Value = value
        };

        decimal newBalance;
        // The across-branches calls take the department explicitly. The local calls take no
        // department, which is why inventory Row 1, in the current source department, uses them.
        if (useAcrossBranches)
        {
            newBalance = await UnitOfWork.AccountDetails.CalculateNewBalanceAcrossBranchesAsync(
                calcModel, departmentId);
        }
        else
        {
            newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(calcModel);
        }

        int maxNumber;
        if (useAcrossBranches)
        {
            maxNumber = await UnitOfWork.AccountDetails.GetMaxNumberAcrossBranchesAsync(
                account.Id, departmentId);
        }
        else
        {
            maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(account.Id);
        }

        // The row is stamped with the given department whichever balance and numbering calls were
        // used.
        var detail = new AccountDetail(
            maxNumber,
            debtor: isDebtor ? value : decimal.Zero,
            creditor: isDebtor ? decimal.Zero : value,
            note,
            OperationType.InterBranchTransfer,
            operationNumber,
            newBalance,
            account,
            user,
            departmentId,
            operationDate);

        await AddWalletStampedDetailAsync(detail, account);
    }

    /// <summary>
    /// Stamps the detail with the account's wallet, adds it and publishes the wallet
    /// transaction when event sourcing is enabled.
    /// </summary>
    private async Task AddWalletStampedDetailAsync(
        Core.Entities.AccountingComponent.BonodAccount.AccountDetail detail,
        Core.Entities.AccountingComponent.BonodAccount.Account account)
    {
        // Each detail gets the wallet that EnsureDenarWalletAsync returns for its account, and
        // that wallet's id is set before the detail is added.
        var wallet = await UnitOfWork.WalletResolver
            .EnsureDenarWalletAsync(account, default);
        detail.SetWalletId(wallet.Id);
        await UnitOfWork.AccountDetails.AddAsync(detail);

        // Publishing happens only when event sourcing is on. It runs after the detail is added and
        // uses the same wallet.
        if (UnitOfWork.IsEventSourcingEnabled)
        {
            await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(
                detail, wallet, CurrentUser, UnitOfWork);
        }
    }
}
