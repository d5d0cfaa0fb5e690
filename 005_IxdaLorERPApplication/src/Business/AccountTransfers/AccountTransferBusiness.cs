/*
 * Handles vouchers that move a value from one account to another: it gives the create form its
 * data, searches and lists vouchers, and loads, creates, edits and cancels them. Every public
 * method checks a permission first, through the validation object or EnsurePreconditionsAsync, and
 * returns that failure cast to its own response type. Create, edit and cancel post a pair of
 * ledger rows through PostAsync, debit side first and then credit side. They then persist a
 * numbered event for the voucher and commit through UnitOfWork.CompleteAsync. Edit and cancel undo
 * an earlier posting by posting the same value again with the two accounts swapped.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.AccountTransfers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.AccountTransfers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Core.Extensions.AccountTransfers;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.AccountTransfers;

public class AccountTransferBusiness : IxdaLor.ERP.Application.Business.Business
{

    /// <summary>
    /// Built from the same parameters as the base class. When IsCorrectAsync returns false, its
    /// Response holds the failure that each method casts and returns.
    /// </summary>
    private readonly AccountTransferValidation _validation;

    public AccountTransferBusiness(ApplicationParameters parameters)
        : base(parameters)
    {
        _validation = new(parameters);
    }


    public async Task<Response<Core.Models.AccountTransfer.PreLoadModel>> PreloadAsync()
    {

        // The create form gets its data here, so the add permission is required rather than the
        // view permission.
        if (!await _validation.IsCorrectAsync(EnumPermission.AddAccountTransfer))
        {
            return (Response<Core.Models.AccountTransfer.PreLoadModel>)_validation.Response;
        }

        // Passes null where SearchAccountsAsync passes a name, with the same projection and
        // active-account filter.
        var accounts = await UnitOfWork.Accounts.GetAccountsAsync(null, AsAccount.CustomModel, AsAccount.GetActiveAccounts);

        // The current highest transfer number is returned unchanged inside the preload model.
        var maxNumber = await UnitOfWork.AccountTransfers.GetMaxNumberAsync();

        return Response.Success<Core.Models.AccountTransfer.PreLoadModel>(new Core.Models.AccountTransfer.PreLoadModel
        {
            Accounts = accounts,
            MaxNumber = maxNumber
        });
    }

    public async Task<Response<IEnumerable<CustomModel>>> SearchAccountsAsync(string accountName)
    {

        // Account search is also gated on the add permission, not on ViewAccountTransfer.
        if (!await _validation.IsCorrectAsync(EnumPermission.AddAccountTransfer))
        {
            return (Response<IEnumerable<CustomModel>>)_validation.Response;
        }

        return Response.Success(await UnitOfWork.Accounts.GetAccountsAsync(accountName, AsAccount.CustomModel, AsAccount.GetActiveAccounts));
    }

    public async Task<Response<IEnumerable<Core.Models.AccountTransfer.OutputModel>>> IndexAsync(Core.Models.AccountTransfer.FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewAccountTransfer))
        {
            return (Response<IEnumerable<Core.Models.AccountTransfer.OutputModel>>)_validation.Response;
        }

        return Response.Success(await UnitOfWork.AccountTransfers.SearchAsync(model, AsAccountTransfer.Model));
    }

    public async Task<Response<Core.Models.AccountTransfer.OutputModel>> LoadEditAsync(Guid id)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.EditAccountTransfer))
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)_validation.Response;
        }

        var transfer = await UnitOfWork.AccountTransfers.GetByIdWithAccountsAsync(id);

        if (transfer == null)
        {
            // A missing voucher is reported as BadRequest with VoucherNotFound.
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.VoucherNotFound);
        }

        // The projection expression is compiled and run against the already-loaded entity, so the
        // output has the same shape as IndexAsync.
        return Response.Success(AsAccountTransfer.Model.Compile().Invoke(transfer));
    }

    public async Task<Response<Core.Models.AccountTransfer.OutputModel>> CreateAsync(Core.Models.AccountTransfer.InputModel model)
    {
        // A non-null result from EnsurePreconditionsAsync is a failure to return as is. It also
        // receives the voucher date.
        var precondition = await EnsurePreconditionsAsync(EnumPermission.AddAccountTransfer, model.Date);
        if (precondition.HasValue)
            return (Response<Core.Models.AccountTransfer.OutputModel>)precondition.Value;

        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddAccountTransfer))
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)_validation.Response;
        }

        // Accounts are loaded with their wallets because PostAsync asks each one for its
        // base-currency wallet.
        var debitAccount = await UnitOfWork.Accounts.FindWithWalletsAsync(model.DebitAccountId);

        if (debitAccount == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.AccountNotFound);
        }
        // Each account is checked against the caller's departments, so both ownership checks must
        // pass before anything is written.
        if (!WriteGuard.CheckOwnership(debitAccount.DepartmentId, out var guardResult))
            return (Response<Core.Models.AccountTransfer.OutputModel>)guardResult;

        var creditAccount = await UnitOfWork.Accounts.FindWithWalletsAsync(model.CreditAccountId);
        if (creditAccount == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.AccountNotFound);
        }
        if (!WriteGuard.CheckOwnership(creditAccount.DepartmentId, out guardResult))
            return (Response<Core.Models.AccountTransfer.OutputModel>)guardResult;

        // The posting user comes from model.UserId, not from CurrentUser.
        var user = await UnitOfWork.Users.FindAsync(model.UserId);

        if (user == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);
        }

        // The base currency is required because PostAsync picks each account's wallet in it.
        var denar = await UnitOfWork.Currencies.GetBaseCurrencyAsync();
        if (denar == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
        }

        // The ledger rows, the voucher and its event are only tracked until the single
        // CompleteAsync below, so a failure before that saves none of them.
        await PostAsync(debitAccount, creditAccount, model.Value, model.Number, model.Date, user, OperationType.AccountTransfer, "سند تحويل بين حسابين", denar);

        var transfer = new AccountTransfer(model.Number, model.Date, model.Value, model.Note, debitAccount, creditAccount, user);
        // Nullable Value throws InvalidOperationException if the current user has no branch.
        transfer.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);
        await UnitOfWork.AccountTransfers.AddAsync(transfer);

        // إرسال الحدث (Event-Sourcing)
        await transfer.ToCreatedDto().PersistAsync(transfer.Id, 1, CurrentUser, UnitOfWork);
        // Sequence 1 matches the version just given to the created event, so later events continue
        // from it through NextSequence.
        transfer.SetSequence(1);

        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate(AsAccountTransfer.Model.Compile().Invoke(transfer));
    }

    public async Task<Response<Core.Models.AccountTransfer.OutputModel>> EditAsync(Guid id, Core.Models.AccountTransfer.InputModel model)
    {
        var precondition = await EnsurePreconditionsAsync(EnumPermission.EditAccountTransfer, model.Date);
        if (precondition.HasValue)
            return (Response<Core.Models.AccountTransfer.OutputModel>)precondition.Value;

        var transfer = await UnitOfWork.AccountTransfers.GetByIdWithAccountsAsync(id);

        if (transfer == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.VoucherNotFound);
        }

        // Cancelled vouchers cannot be edited. The failure reuses the CannotCancelvoucher message.
        if (transfer.IsCancel)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.Unacceptable, Messages.CannotCancelvoucher);
        }

        if (!WriteGuard.CheckOwnership(transfer.DepartmentId, out var guardResult))
            return (Response<Core.Models.AccountTransfer.OutputModel>)guardResult;

        // This overload gets the voucher id along with the model.
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.EditAccountTransfer))
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)_validation.Response;
        }
        var user = await UnitOfWork.Users.FindAsync(model.UserId);

        if (user == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.CurrentUserNotFound);
        }

        var newDebit = await UnitOfWork.Accounts.FindWithWalletsAsync(model.DebitAccountId);

        if (newDebit == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.AccountNotFound);
        }
        if (!WriteGuard.CheckOwnership(newDebit.DepartmentId, out guardResult))
            return (Response<Core.Models.AccountTransfer.OutputModel>)guardResult;

        var newCredit = await UnitOfWork.Accounts.FindWithWalletsAsync(model.CreditAccountId);

        if (newCredit == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.AccountNotFound);
        }
        if (!WriteGuard.CheckOwnership(newCredit.DepartmentId, out guardResult))
            return (Response<Core.Models.AccountTransfer.OutputModel>)guardResult;

        var denar = await UnitOfWork.Currencies.GetBaseCurrencyAsync();

        if (denar == null)
        {
            return (Response<Core.Models.AccountTransfer.OutputModel>)Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
        }

        // Reversal and repost run in one transaction, so a failure in either leaves the old
        // posting in place. The inner CompleteAsync saves the reversal rows before the new posting
        // calls CalculateNewBalance and GetMaxNumber.
        await UnitOfWork.ExecuteInTransactionAsync(async () =>
        {
            // Reverses with the stored value, number and date, swapping the sides. For example, an
            // old transfer of 100 with A as debit and B as credit posts B debit 100 and A credit
            // 100.
            await PostAsync(transfer.CreditAccount, transfer.DebitAccount, transfer.Value, transfer.Number, transfer.Date, user, OperationType.UpdateAccountTransfer, "عكس سند تحويل (تعديل)", denar);
            await UnitOfWork.CompleteAsync();

            // The new posting uses the model's accounts, value, number and date, and must follow
            // the reversal so its balances start from the undone state.
            await PostAsync(newDebit, newCredit, model.Value, model.Number, model.Date, user, OperationType.UpdateAccountTransfer, "سند تحويل (بعد التعديل)", denar);

            transfer.Modify(model.Value, model.Note, model.Date, newDebit, newCredit, user);

            // The update event takes the next sequence after the voucher's last persisted one.
            await transfer.ToUpdatedDto().PersistAsync(transfer.Id, transfer.NextSequence(), CurrentUser, UnitOfWork);

            await UnitOfWork.CompleteAsync();
        });

        return Response.SuccessEdit(AsAccountTransfer.Model.Compile().Invoke(transfer));
    }

    public async Task<Response> CancelAsync(Guid id)
    {
        // Unlike create and edit, no date is passed to the precondition check.
        var precondition = await EnsurePreconditionsAsync(EnumPermission.DeleteAccountTransfer);
        if (precondition.HasValue)
            return precondition.Value;

        var transfer = await UnitOfWork.AccountTransfers.GetByIdWithAccountsAsync(id);

        if (transfer == null)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.VoucherNotFound);
        }

        if (!WriteGuard.CheckOwnership(transfer.DepartmentId, out var guardResult))
            return guardResult;

        // A voucher already cancelled is refused with Unacceptable. Ownership is checked before
        // this.
        if (transfer.IsCancel)
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.CannotCancelvoucher);
        }

        // The reversal is posted under the voucher's recorded user, not the caller.
        var user = await UnitOfWork.Users.FindAsync(transfer.UserId);

        if (user == null)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.UserNotFound);
        }

        var denar = await UnitOfWork.Currencies.GetBaseCurrencyAsync();

        if (denar == null)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.CurrencyNotFound);
        }

        // Uses the same side swap as the reversal in EditAsync, tagged as a cancel operation.
        await PostAsync(transfer.CreditAccount, transfer.DebitAccount, transfer.Value, transfer.Number, transfer.Date, user, OperationType.CancelAccountTransfer, "إلغاء سند تحويل", denar);

        // EditAsync and CancelAsync refuse any voucher whose IsCancel is set.
        transfer.Modify(true);

        await transfer.ToCancelledDto().PersistAsync(transfer.Id, transfer.NextSequence(), CurrentUser, UnitOfWork);

        await UnitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }

    /// <summary>
    /// Adds one debit row and one credit row for the same value, number, date and note, stamped
    /// with the current branch. It does not call CompleteAsync, so the caller decides when the rows
    /// are saved.
    /// </summary>
    private async Task PostAsync(Account debitAccount, Account creditAccount, decimal value,
        int number, DateTime date, User user, OperationType operationType, string note, Currency denar)
    {
        // The running balance is computed before the row is added, from the account's existing
        // rows plus this value treated as debtor.
        var debitBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
        {
            AccountId = debitAccount.Id,
            ProcessType = AccountNature.Debtor,
            Value = value
        });

        // The value in the debit column and 0 in the credit column mark this as the debit row. Its
        // row number is what GetMaxNumber returns for this account.
        var debitDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(debitAccount.Id), value, 0,
        note, operationType, number, debitBalance,
        debitAccount, user, (Guid)CurrentUser.CurrentBranchId!, date);
        // محفظة الحساب المدين: محفظة الديناري الأساسية الخاصة بالحساب
        var debitWallet = debitAccount.GetOrCreateDenarWallet(denar);
        // The row is tied to the debit account's base-currency wallet returned by
        // GetOrCreateDenarWallet.
        debitDetail.SetWalletId(debitWallet.Id);
        debitDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);

        await UnitOfWork.AccountDetails.AddAsync(debitDetail);

        // Wallet transaction events are published only when event sourcing is enabled. The voucher
        // events persisted by the callers are not gated here.
        if (UnitOfWork.IsEventSourcingEnabled)
        {
            await WalletTransactionPublisher.PublishTransactionAsync(debitDetail, debitWallet, CurrentUser, UnitOfWork);
        }

        // The same steps repeat for the credit side, with the creditor nature and the value in the
        // credit column.
        var creditBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(new CalculateBalanceModel
        {
            AccountId = creditAccount.Id,
            ProcessType = AccountNature.Creditor,
            Value = value
        });

        var creditDetail = new AccountDetail(await UnitOfWork.AccountDetails.GetMaxNumber(creditAccount.Id), 0, value,
        note, operationType, number, creditBalance, creditAccount, user,
        (Guid)CurrentUser.CurrentBranchId!, date);
        // محفظة الحساب الدائن
        var creditWallet = creditAccount.GetOrCreateDenarWallet(denar);
        // The credit row is linked to the credit account's own base-currency wallet, so each side
        // moves its own wallet.
        creditDetail.SetWalletId(creditWallet.Id);
        creditDetail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);

        await UnitOfWork.AccountDetails.AddAsync(creditDetail);

        if (UnitOfWork.IsEventSourcingEnabled)
        {
            // Published after the credit row is added, as on the debit side, so each row is
            // published after it is added.
            await WalletTransactionPublisher.PublishTransactionAsync(creditDetail, creditWallet, CurrentUser, UnitOfWork);
        }
    }
}
