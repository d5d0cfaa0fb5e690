/*
 * Records payment ("exchange") and receipt ("receive") vouchers and keeps the ledger, cash
 * sessions and the voucher's event record in step with them. The read methods check a permission
 * and then return form data, lists or single vouchers. Every write method follows the same order.
 * It runs EnsurePreconditionsAsync, then validation and department ownership checks, then posts
 * ledger lines through AddWalletStampedDetailAsync; each line's balance comes from
 * CalculateNewBalance and its number from GetMaxNumber for that same account. It may add a session
 * line through AddVoucherToSessionAsync, persists a voucher DTO with a sequence number, and ends
 * with one UnitOfWork.CompleteAsync call. Reserved receipts keep the paid amount in the holding
 * account until ReleaseReservedReceiptAsync or ChangeReservationAsync moves it to a treasury
 * account.
 */
namespace IxdaLor.ERP.Application.Business.Vouchers;

using IxdaLor.ERP.Application.Application;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Vouchers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Validations.Vouchers;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.Vouchers;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using OutputModel = IxdaLor.ERP.Core.Models.Voucher.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.Voucher.FilterModel;
using InputModel = IxdaLor.ERP.Core.Models.Voucher.InputModel;


/// <summary>
/// On an exchange voucher the target account is debited by Value, while the payment account is
/// credited by Paid and the earned discount account by Discount. A receive voucher mirrors this
/// with credits and debits swapped and uses the allowable discount account. Edit and cancel methods
/// post the deltas or reversals of these same lines.
/// </summary>
public class VoucherBusiness : Business
{
    /// <summary>
    /// These fixed account numbers are resolved with GetByNumberAsync whenever a discount or a
    /// reservation is posted. Earned discount is used only by exchange vouchers and allowable
    /// discount only by receive vouchers.
    /// </summary>
    private const string EarnedDiscountAccountNumber = "30100001";
    private const string AllowableDiscountAccountNumber = "40300001";
    /// <summary>
    /// This holding account receives the paid amount of a reserved receipt. Release, reservation
    /// change and cancel of a reserved, unreleased voucher all look it up by this number.
    /// </summary>
    private const string HoldingIncomingChequesAccountNumber = "1020300001";

    /// <summary>
    /// After IsCorrectAsync returns false, its Response property carries the failure that the
    /// calling method returns unchanged.
    /// </summary>
    private readonly VoucherValidation _validation;
    /// <summary>
    /// This service is optional; when it is null, IndexAsync searches with whatever DepartmentId
    /// the caller supplied.
    /// </summary>
    private readonly IDepartmentFilterService? _departmentFilterService;


    /// <summary>
    /// The validation object is built from the same parameters as the base class, so both see the
    /// same application context.
    /// </summary>
    public VoucherBusiness(ApplicationParameters parameters, IDepartmentFilterService? departmentFilterService = null) : base(parameters)
    {
        _validation = new VoucherValidation(parameters);
        _departmentFilterService = departmentFilterService;
    }




    /// <summary>
    /// Collects everything a new-voucher form needs in one response: payment and treasury accounts,
    /// customer accounts, banks that are not deleted, and the current maximum number for the
    /// voucher type.
    /// </summary>
    public async Task<Response<PreLoadModel>> PreloadAsync(VoucherType type)
    {

        // The permission check runs before any query, so a caller without AddVoucher gets the
        // validation failure and no data.
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
        {
            return _validation.Response;
        }


        // Null is passed where SearchAccountsAsync passes the typed account name, and the selector
        // choice alone decides which accounts come back.
        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync<CustomModel>(null, AsAccount.CustomModel, AsAccount.GetPaymentAndTreasuryAccounts);
        var targetAccounts = await UnitOfWork.Accounts.GetAccountsAsync<CustomModel>(null, AsAccount.CustomModel, AsAccount.GetCustomerAccounts);
        var banks = await UnitOfWork.Banks.SearchAsync<IxdaLor.ERP.Core.Shared.KeyValuePair>(AsBank.KeyValuePair, AsBank.IgnoreDeleted);

        // Whatever GetMaxNumberAsync returns for this type is passed through as MaxNumber; no
        // increment is applied here.
        var maxNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(type);

        var model = new PreLoadModel { PaymentAccounts = paymentAccounts, Banks = banks, MaxNumber = maxNumber, TargetAccounts = targetAccounts };
        return Response.Success(model);
    }

    /// <summary>
    /// Maps a stored voucher into the edit model. It is gated by AddVoucher rather than
    /// ViewVoucher, and it refuses cancelled vouchers with Conflict so they cannot be opened for
    /// editing.
    /// </summary>
    public async Task<Response<OutputModel>> LoadEditAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
        {
            return _validation.Response;
        }
        // The mapping below reads PaymentAccount.Name and TargetAccount.Name directly, so this
        // query is relied on to bring both related accounts with the voucher.
        var voucher = await UnitOfWork.Vouchers.GetAccountByVoutcherIdAsync(id);

        if (voucher == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);
        }

        // A cancelled voucher is refused with Conflict before any mapping takes place.
        if (voucher.IsCancel)
        {
            return Response.Fail(ResponseState.Conflict,
               Messages.CannotCancelvoucher);
        }

        // BankName falls back to an empty string when the voucher has no bank, because Bank can be
        // null for non-bank payment methods.
        var output = new OutputModel
        {
            BankId = voucher.BankId,
            BankName =voucher.Bank == null? "":  voucher.Bank.Name,
            Balance = voucher.Balance,
            CheckNumber = voucher.CheckNumber,
            Type = voucher.Type,
            Date = voucher.Date,
            Discount = voucher.Discount,
            ImagePath = voucher.ImagePath,
            Paid = voucher.Paid,
            Note = voucher.Note,
            PaymentAccountId = voucher.PaymentAccountId,
            PaymentAccountName = voucher.PaymentAccount.Name,
            TargetAccountId = voucher.TargetAccountId,
            TargetAccountName = voucher.TargetAccount.Name,
            Value = voucher.Value,
            Number = voucher.Number,
            UserId = voucher.UserId,
            Id = voucher.Id,
            IsCancel = voucher.IsCancel
        };
        return Response.Success(output);
    }



    /// <summary>
    /// Does the same as PreloadAsync and adds the value that GetSessionValueAsync reports for the
    /// given session, so the form can open with that amount.
    /// </summary>
    public async Task<Response<PreLoadSessionModel>> PreLoadSessionAsync(VoucherType type, Guid sessionId)
    {

        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
        {
            return _validation.Response;
        }


        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync<CustomModel>(null, AsAccount.CustomModel, AsAccount.GetPaymentAndTreasuryAccounts);
        var targetAccounts = await UnitOfWork.Accounts.GetAccountsAsync<CustomModel>(null, AsAccount.CustomModel, AsAccount.GetCustomerAccounts);
        // The session id is passed straight through; nothing here checks that the session exists
        // or is still open.
        var sessionValue = await UnitOfWork.SessionDetails.GetSessionValueAsync(sessionId);
        var banks = await UnitOfWork.Banks.SearchAsync<IxdaLor.ERP.Core.Shared.KeyValuePair>(AsBank.KeyValuePair, AsBank.IgnoreDeleted);

        var maxNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(type);

        var model = new PreLoadSessionModel { PaymentAccounts = paymentAccounts, Banks = banks, MaxNumber = maxNumber, Value = sessionValue, TargetAccounts = targetAccounts };
        return Response.Success(model);
    }

    /// <summary>
    /// Prepares a voucher form for a claims-menu detail. The payment list uses active accounts
    /// rather than only payment and treasury accounts, and the claim's supplier account becomes the
    /// single target.
    /// </summary>
    public async Task<Response<PreLoadSessionModel>> PreLoadClaimAsync(VoucherType type, Guid claimId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
            return _validation.Response;

        var paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync<CustomModel>(null, AsAccount.CustomModel, AsAccount.GetActiveAccounts);

        // A missing claim detail stops the call with NotFound before any account is read.
        ClaimsMenuDetail? ClaimDetail = await UnitOfWork.ClaimsMenuDetails.FindAsync(claimId, false);
        if (ClaimDetail is null)
            return Response.Fail(ResponseState.NotFound, Messages.ClaimsMenusnotfound);


        // The target comes from the claim's SupplierAccountId, not from a caller choice.
        var targetAccount = await UnitOfWork.Accounts.FindAsync(ClaimDetail.SupplierAccountId,false);

        if (paymentAccounts is null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        var banks = await UnitOfWork.Banks.SearchAsync<IxdaLor.ERP.Core.Shared.KeyValuePair>(AsBank.KeyValuePair, AsBank.IgnoreDeleted);

        var maxNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(type);

        // The target's current balance is fetched so the form can show it with the account.
        var targetBalance = await UnitOfWork.Accounts.GetAccountBalanceAsync(targetAccount.Id);

        // Value is the absolute claim value, so a claim stored as -250 yields 250. The supplier
        // account is returned twice, once as a key/value pair and once as a CustomModel that
        // carries Type and the balance fetched above.
        var model = new PreLoadSessionModel
        {
            PaymentAccounts = paymentAccounts,
            Banks = banks,
            MaxNumber = maxNumber,
            Value = Math.Abs(ClaimDetail.Value),
            targetAccount = new IxdaLor.ERP.Core.Shared.KeyValuePair
            {
                Key = targetAccount.Id,
                Value = targetAccount.Name
            },
            targetAccounts = new CustomModel
            {
                Id = targetAccount.Id,
                Name = targetAccount.Name,
                Type = targetAccount.Type,
                Balance = targetBalance
            },

        };



        return Response.Success(model);
    }

    /// <summary>
    /// Lists vouchers of one type using ViewVoucher permission. When the department filter applies,
    /// it replaces any DepartmentId the caller put in the filter model.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> IndexAsync(VoucherType type, FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewVoucher))
        {
            return _validation.Response;
        }

        if (_departmentFilterService != null && _departmentFilterService.ShouldApplyFilter())
        {
            // This overwrites the incoming model, so the department chosen by the service wins
            // over the request value.
            model.DepartmentId = _departmentFilterService.GetFilterDepartmentId();
        }
            
        // AsVoucher.IndexModel picks the projection for the list rows.
        var vouchers = await UnitOfWork.Vouchers.SearchAsync( type ,model, AsVoucher.IndexModel);

        return Response.Success(vouchers);
    }

    /// <summary>
    /// Creates an exchange voucher. The target is debited by Value, the payment account is credited
    /// by Paid when Paid &gt; 0, and the earned discount account is credited by Discount when
    /// Discount &gt; 0. For Value 1000, Paid 900 and Discount 100, the lines are a debit of 1000
    /// and credits of 900 and 100. Returns the target's new balance and the session id, which stays
    /// Guid.Empty when nothing was paid.
    /// </summary>
    public async Task<Response<(decimal balance, Guid sessionId)>> CreateExchangeAsync(InputModel model)
    {

        // A non-null preflight is a ready failure response for the permission or the voucher date;
        // null means the call may continue.
        var preflight = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, model.Date);
        if (preflight is not null) return preflight.Value;

        // Model validation runs after the preflight, so permission and date failures are reported
        // before field errors.
        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddVoucher))
            return  _validation.Response;

        // FindAsync here takes only the id, unlike the two-argument calls used in the read
        // methods.
        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
        if (targetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        // CheckOwnership gives back the forbidden response through its out parameter, and that
        // response is returned as is.
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var forbidden))
            return forbidden;

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (paymentAccount == null)
            return  Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        // The same forbidden variable is reused for the payment account check.
        if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out forbidden))
            return forbidden;

        // The user entity is loaded because AccountDetail and Voucher take the entity, not just
        // CurrentUser.Id.
        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return  Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);


        // The bank is resolved only when the payment account is of type PaymentMethod and a BankId
        // was sent; in any other case bank stays null even if BankId was supplied.
        IxdaLor.ERP.Core.Entities.Bank? bank = null;
        if (paymentAccount.Type == AccountType.PaymentMethod && model.BankId != null)
        {
            bank = await UnitOfWork.Banks.FindAsync(model.BankId.Value);

            if (bank == null)
                return  Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
        }
       
        // حساب الرصيد الجديد (التحصيل من القابض):
        var targetBalanceModel = new CalculateBalanceModel
        {
            AccountId = targetAccount.Id,
            ProcessType = AccountNature.Debtor,
            Value = model.Value
        };

        // The new balance is computed before the detail is added, because the detail stores this
        // post-entry balance and the voucher stores it as its Balance.
        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(targetBalanceModel);

        // Line numbers are kept per account, so GetMaxNumber must be asked again for every account
        // that receives a line.
        var targetMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
        // تسجيل الدفعة في حسابات سجل الحركات :

        await AddWalletStampedDetailAsync(new AccountDetail(
            targetMaxNumber,
            model.Value,
            decimal.Zero,
            Messages.PaidValueInExchangeVoucher,
            OperationType.ReceiptVoucher,
            model.Number,
            targetNewBalance,
            targetAccount,
            user,
            CurrentUser.CurrentBranchId!.Value,
            model.Date));

        // Guid.Empty is what the caller gets when Paid is zero and no session line is written.
        var sessionId = Guid.Empty;
        if (model.Paid > decimal.Zero)
        {
            var paymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = paymentAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.Paid
            };

            // Credit on the payment account by Paid, the cash that left for this voucher.
            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentBalanceModel);

            // The targetMaxNumber variable is reused here, but it now holds the payment account's
            // number.
            targetMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);

            // تسجيل الدفعة في حسابات سجل الحركات :

            await AddWalletStampedDetailAsync(new AccountDetail(
                targetMaxNumber,
                decimal.Zero,
                model.Paid,
                Messages.PaidValueInExchangeVoucher,
                OperationType.ReceiptVoucher,
                model.Number,
                paymentNewBalance,
                paymentAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));


            // The session line is added after the ledger line and uses model.Paid, because no
            // override value is passed.
            sessionId = await AddVoucherToSessionAsync(model, paymentAccount);
        }

        // Posts the discount only when it is positive; a zero discount adds no line.
        if (model.Discount > decimal.Zero)
        {

            // The earned discount account is found by its fixed number on each posting.
            var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync(EarnedDiscountAccountNumber);

            var discountBalanceModel = new CalculateBalanceModel
            {
                AccountId = earnedDiscountAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.Discount
            };

            // Although the variable is named paymentNewBalance, it holds the discount account's
            // balance after crediting Discount.
            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(discountBalanceModel);

            var balanceMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id);

            // تسجيل الدفعة في حسابات سجل الحركات :

            await AddWalletStampedDetailAsync(new AccountDetail(
                balanceMaxNumber,
                decimal.Zero,
                model.Discount,
                Messages.DiscountValueInExchangeVoucher,
                OperationType.ReceiptVoucher,
                model.Number,
                paymentNewBalance,
                earnedDiscountAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));
        }






        // اضافة الواصل

        var voucher = new Voucher
        (
            number: model.Number,
            type: model.Type,
            date: model.Date,
            value: model.Value,
            paid: model.Paid,
            discount: model.Discount,
            note: model.Note,
            balance: targetNewBalance,
            imagePath: model.ImagePath,
            checkNumber: model.CheckNumber,
            targetAccount: targetAccount,
            paymentAccount: paymentAccount,
            user: user,
            bank: bank,
            operationType: model.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher,
            oprationRefrence: model.Number.ToString(),
            departmentId: CurrentUser.CurrentBranchId!.Value,
            isReserved: false
        );

        // The voucher built above stores the target's new balance and isReserved false. It maps
        // Exchange to OperationType.ReceiptVoucher, the same type used by the ledger lines. A
        // currency failure returns here, before the voucher is added and before CompleteAsync.
        var currencyError = await ApplyVoucherCurrencyAsync(voucher, model);
        if (currencyError is not null)
            return currencyError.Value;

        // The created DTO is persisted with sequence 1 and the voucher is then set to 1, so later
        // NextSequence calls from edit, release or cancel continue after it.
        await UnitOfWork.Vouchers.AddAsync(voucher);
        await voucher.ToCreatedDto().PersistAsync<VoucherCreatedDto>(voucher.Id, 1, CurrentUser, UnitOfWork);
        voucher.SetSequence(1);
        // One CompleteAsync call after every addition saves the voucher, its ledger lines and any
        // session in a single step.
        await UnitOfWork.CompleteAsync();


        // SuccessCreate carries the target's new balance and the session id.
        return Response.SuccessCreate((targetNewBalance, sessionId));
    }

    /// <summary>
    /// Creates a receive voucher, the mirror of CreateExchangeAsync. The target is credited by
    /// Value, the receiving account is debited by Paid, and the allowable discount account is
    /// debited by Discount. With IsReserved set, Paid goes to the holding account and no session
    /// line is written. It can also mark a closed session as transferred. For Value 1000, Paid 800
    /// and Discount 200, the lines are a credit of 1000 and debits of 800 and 200.
    /// </summary>
    public async Task<Response<(decimal balance, Guid sessionId)>> CreateReceiveAsync(InputModel model)
    {

        var preflight = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, model.Date);
        if (preflight is not null) return preflight.Value;

        if (!await _validation.IsCorrectAsync(model, EnumPermission.AddVoucher))
            return _validation.Response;

        var targetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
        if (targetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        // Ownership is checked on the target before the payment account is even loaded.
        if (!WriteGuard.CheckOwnership(targetAccount.DepartmentId, out var forbidden))
            return forbidden;

        var paymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (paymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(paymentAccount.DepartmentId, out forbidden))
            return forbidden;

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);


        IxdaLor.ERP.Core.Entities.Bank? bank = null;
        // As in the exchange path, a bank is only resolved and required for PaymentMethod accounts
        // with a BankId.
        if (paymentAccount.Type == AccountType.PaymentMethod && model.BankId != null)
        {
            bank = await UnitOfWork.Banks.FindAsync(model.BankId.Value);

            if (bank == null)
                return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
        }


        // حساب الرصيد الجديد (التحصيل من القابض):
        var targetBalanceModel = new CalculateBalanceModel
        {
            AccountId = targetAccount.Id,
            ProcessType = AccountNature.Creditor,
            Value = model.Value
        };

        // Credit on the target by the full Value; its new balance becomes the voucher's Balance
        // and the first item of the result.
        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(targetBalanceModel);

        // The target's next line number is read just before its detail is built.
        var targetMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);
        // تسجيل الدفعة في حسابات سجل الحركات :

        await AddWalletStampedDetailAsync(new AccountDetail(
            targetMaxNumber,
            decimal.Zero,
            model.Value,
            Messages.PaidValueInReciveVoucher,
            OperationType.ExchangeVoucher,
            model.Number,
            targetNewBalance,
            targetAccount,
            user,
            CurrentUser.CurrentBranchId!.Value,
            model.Date));


        // By default the paid amount lands in the chosen payment account. The voucher still stores
        // that account as PaymentAccount even when reserved, and release and reservation change
        // later use it as the treasury side.
        var receivingAccount = paymentAccount;
        if (model.IsReserved)
        {
            // For a reserved receipt the paid amount is parked in the holding account instead; if
            // that account cannot be found, the call fails before any later lines are posted.
            receivingAccount = await UnitOfWork.Accounts.GetByNumberAsync(HoldingIncomingChequesAccountNumber);
            if (receivingAccount == null)
                return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);
        }


        // This stays Guid.Empty when Paid is zero or the receipt is reserved.
        var id = Guid.Empty;
        if (model.Paid > decimal.Zero)
        {

            var paymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = receivingAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Paid
            };
            // Debit on whichever account receives the money, either the payment account or the
            // holding account.
            var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentBalanceModel);
            var paymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(receivingAccount.Id);
            await AddWalletStampedDetailAsync(new AccountDetail(
                paymentMaxNumber,
                model.Paid,
                decimal.Zero,
                model.IsReserved ? Messages.ReservedReceiptHold : Messages.PaidValueInReciveVoucher,
                OperationType.ExchangeVoucher,
                model.Number,
                paymentNewBalance,
                receivingAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            // Reserved receipts are not cash in hand, so only unreserved ones get a session line,
            // and that line names the payment account, not the holding account.
            if (!model.IsReserved)
            {
                id = await AddVoucherToSessionAsync(model, paymentAccount);
            }
        }


        // The discount debit goes to the allowable discount account only when the discount is
        // positive.
        if (model.Discount > decimal.Zero)
        {

            var allowableDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync(AllowableDiscountAccountNumber);


            var discountBalanceModel = new CalculateBalanceModel
            {
                AccountId = allowableDiscountAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Discount
            };

            var discountNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(discountBalanceModel);

            var discountMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(allowableDiscountAccount.Id);


            await AddWalletStampedDetailAsync(new AccountDetail(
                discountMaxNumber,
                model.Discount,
                decimal.Zero,
                Messages.DiscountValueInReciveVoucher,
                OperationType.ExchangeVoucher,
                model.Number,
                discountNewBalance,
                allowableDiscountAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));
        }


        // A transferred session must be closed (EndDate set) and not yet transferred; Transfer()
        // then marks it. These checks run after the ledger lines were added, but a failure returns
        // before the voucher is added and before CompleteAsync.
        if (model.TransfaredSessionId != Guid.Empty)
        {
            var oldSession = await UnitOfWork.Sessions.FindAsync(model.TransfaredSessionId);
            if (oldSession.EndDate is null)
                return Response.Fail(ResponseState.NotFound, Messages.SessionIsNotClosed);

            // Both session failures return ResponseState.NotFound, each with its own message.
            if (oldSession.IsTransfer)
                return Response.Fail(ResponseState.NotFound, Messages.ThisSessionIsIsTransferedBefor);

            oldSession.Transfer();
        }


        var voucher = new Voucher
        (
            number: model.Number,
            type: model.Type,
            date: model.Date,
            value: model.Value,
            paid: model.Paid,
            discount: model.Discount,
            note: model.Note,
            balance: targetNewBalance,
            imagePath: model.ImagePath,
            checkNumber: model.CheckNumber,
            targetAccount: targetAccount,
            paymentAccount: paymentAccount,
            user: user,
            bank: bank,
            operationType: model.Type == VoucherType.Receive ? OperationType.ExchangeVoucher : OperationType.ReceiptVoucher,
            oprationRefrence: model.Number.ToString(),
            departmentId: CurrentUser.CurrentBranchId!.Value,
            isReserved: model.IsReserved
        );


        // The voucher above takes isReserved from the model and maps Receive to
        // OperationType.ExchangeVoucher, the type used on its ledger lines. Currency errors return
        // here, before the voucher is added.
        var currencyError = await ApplyVoucherCurrencyAsync(voucher, model);
        if (currencyError is not null)
            return currencyError.Value;

        // The DTO sequence starts at 1 here as well, so the receive and exchange paths share the
        // same sequence rules.
        await UnitOfWork.Vouchers.AddAsync(voucher);
        await voucher.ToCreatedDto().PersistAsync<VoucherCreatedDto>(voucher.Id, 1, CurrentUser, UnitOfWork);
        voucher.SetSequence(1);
        await UnitOfWork.CompleteAsync();


        // The second item is the session id, or Guid.Empty when the receipt was reserved or
        // nothing was paid.
        return Response.SuccessCreate((targetNewBalance, id));
    }

    /// <summary>
    /// تحرير حجز شيك برسم التحصيل: نقل المبلغ من حساب "شيكات برسم التحصيل" إلى الحساب البنكي المختار،
    /// وتسجيل قيد الحساب البنكي أولاً ثم قيد حساب التحصيل بعده.
    /// </summary>
    public async Task<Response<decimal>> ReleaseReservedReceiptAsync(
        Guid id,
        Guid destinationPaymentAccountId,
        Guid userId,
        DateTime releasedDate)
    {
        // The release date is what the preflight checks, and it is the date written on both ledger
        // lines.
        var preflight = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, releasedDate);
        if (preflight is not null) return preflight.Value;

        // This query supplies the voucher's PaymentAccount, which serves as the fallback
        // destination below.
        var voucher = await UnitOfWork.Vouchers.GetAccountByVoutcherIdAsync(id);
        if (voucher == null)
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);

        if (!WriteGuard.CheckOwnership(voucher.DepartmentId, out var forbiddenResponse))
            return forbiddenResponse;

        // The state checks run in a fixed order: cancelled, then not reserved, then already
        // released, and each returns Conflict.
        if (voucher.IsCancel)
            return Response.Fail(ResponseState.Conflict, Messages.CannotCancelvoucher);

        if (!voucher.IsReserved)
            return Response.Fail(ResponseState.Conflict, Messages.VoucherNotReserved);

        if (voucher.IsReleased)
            return Response.Fail(ResponseState.Conflict, Messages.VoucherAlreadyReleased);

        // The current user's entity is loaded for the ledger lines.
        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        // Guid.Empty for the destination means the money goes to the payment account stored on the
        // voucher at creation.
        var treasuryAccount = destinationPaymentAccountId != Guid.Empty
            ? await UnitOfWork.Accounts.FindAsync(destinationPaymentAccountId)
            : voucher.PaymentAccount;

        if (treasuryAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        // A caller-chosen destination must also belong to an allowed department.
        if (!WriteGuard.CheckOwnership(treasuryAccount.DepartmentId, out forbiddenResponse))
            return forbiddenResponse;

        // The holding account is the source the paid amount leaves.
        var holdingAccount = await UnitOfWork.Accounts.GetByNumberAsync(HoldingIncomingChequesAccountNumber);
        if (holdingAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        // 1) قيد الحساب البنكي/الخزينة أولاً
        var treasuryBalanceModel = new CalculateBalanceModel
        {
            AccountId = treasuryAccount.Id,
            ProcessType = AccountNature.Debtor,
            Value = voucher.Paid
        };
        // The treasury debit of voucher.Paid is computed and posted first, and its new balance is
        // what the method returns. For Paid 500, the treasury gains a 500 debit and the holding
        // account then gets a 500 credit.
        var treasuryNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(treasuryBalanceModel);
        var treasuryMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(treasuryAccount.Id);

        await AddWalletStampedDetailAsync(new AccountDetail(
            treasuryMaxNumber,
            voucher.Paid,
            decimal.Zero,
            Messages.ReleaseReservedReceiptNote,
            OperationType.ExchangeVoucher,
            voucher.Number,
            treasuryNewBalance,
            treasuryAccount,
            user,
            CurrentUser.CurrentBranchId!.Value,
            releasedDate));

        // 2) قيد حساب شيكات برسم التحصيل بعده
        var holdingBalanceModel = new CalculateBalanceModel
        {
            AccountId = holdingAccount.Id,
            ProcessType = AccountNature.Creditor,
            Value = voucher.Paid
        };
        // The credit to the holding account for the same Paid amount completes the transfer out of
        // holding.
        var holdingNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(holdingBalanceModel);
        var holdingMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(holdingAccount.Id);

        await AddWalletStampedDetailAsync(new AccountDetail(
            holdingMaxNumber,
            decimal.Zero,
            voucher.Paid,
            Messages.ReleaseReservedReceiptNote,
            OperationType.ExchangeVoucher,
            voucher.Number,
            holdingNewBalance,
            holdingAccount,
            user,
            CurrentUser.CurrentBranchId!.Value,
            releasedDate));

        // Release stamps the date on the voucher; the released DTO takes the next sequence after
        // the ones already used.
        voucher.Release(releasedDate);
        await voucher.ToReleasedDto().PersistAsync<VoucherReleasedDto>(voucher.Id, voucher.NextSequence(), CurrentUser, UnitOfWork);

        // Both ledger lines, the voucher change and the DTO are saved in one CompleteAsync call.
        await UnitOfWork.CompleteAsync();

        return Response.Success(treasuryNewBalance,
            "تم تحرير الحجز وتحصيل الشيك بنجاح");
    }

    /// <summary>
    /// Toggles a receive voucher between reserved and unreserved. When Paid &gt; 0, it moves the
    /// paid amount between the holding account and the voucher's payment account and adds a
    /// matching session line. Released, cancelled and non-receive vouchers are refused with
    /// Conflict.
    /// </summary>
    public async Task<Response<bool>> ChangeReservationAsync(
        Guid id,
        Guid sessionId,
        Guid userId,
        DateTime date)
    {
        // This method uses its own permission, ChangeVoucherReservation, rather than AddVoucher.
        var preflight = await EnsurePreconditionsAsync(EnumPermission.ChangeVoucherReservation, date);
        if (preflight is not null) return preflight.Value;

        var voucher = await UnitOfWork.Vouchers.GetAccountByVoutcherIdAsync(id);
        if (voucher == null)
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);

        if (!WriteGuard.CheckOwnership(voucher.DepartmentId, out var forbidden))
            return forbidden;

        if (voucher.IsCancel)
            return Response.Fail(ResponseState.Conflict, Messages.CannotCancelvoucher);

        // Only Receive vouchers can be toggled, since only they can hold money in the holding
        // account.
        if (voucher.Type != VoucherType.Receive)
            return Response.Fail(ResponseState.Conflict, "تغيير حالة الحجز متاح لواصلات القبض فقط");

        // Once released, the reservation flag is fixed.
        if (voucher.IsReleased)
            return Response.Fail(ResponseState.Conflict, Messages.CannotChangeReleasedReservation);

        // The new state is the opposite of the stored one, so calling twice returns the voucher to
        // where it started, with two sets of lines posted.
        var newReserved = !voucher.IsReserved;

        // Reserving needs a cheque number on the voucher; unreserving does not check it.
        if (newReserved && string.IsNullOrWhiteSpace(voucher.CheckNumber))
            return Response.Fail(ResponseState.Conflict, Messages.CheckNumberRequiredForReservation);

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        var holdingAccount = await UnitOfWork.Accounts.GetByNumberAsync(HoldingIncomingChequesAccountNumber);
        if (holdingAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        // The treasury side is the voucher's stored PaymentAccount; no other destination can be
        // chosen here.
        var treasuryAccount = voucher.PaymentAccount;

        // With Paid at zero, only the flag flips and no ledger or session lines are written.
        if (voucher.Paid > decimal.Zero)
        {
            // Reserving debits the holding account and credits the treasury, and unreserving does
            // the reverse. For Paid 300 while reserving, the holding account gets a 300 debit and
            // the treasury a 300 credit.
            var holdingBalanceModel = new CalculateBalanceModel
            {
                AccountId = holdingAccount.Id,
                ProcessType = newReserved ? AccountNature.Debtor : AccountNature.Creditor,
                Value = voucher.Paid
            };
            var holdingNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(holdingBalanceModel);
            var holdingMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(holdingAccount.Id);

            await AddWalletStampedDetailAsync(new AccountDetail(
                holdingMaxNumber,
                newReserved ? voucher.Paid : decimal.Zero,
                newReserved ? decimal.Zero : voucher.Paid,
                Messages.ChangeReservationNote,
                OperationType.ExchangeVoucher,
                voucher.Number,
                holdingNewBalance,
                holdingAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                date));

            // The treasury line is always the opposite side of the holding line above, for the
            // same amount.
            var treasuryBalanceModel = new CalculateBalanceModel
            {
                AccountId = treasuryAccount.Id,
                ProcessType = newReserved ? AccountNature.Creditor : AccountNature.Debtor,
                Value = voucher.Paid
            };
            var treasuryNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(treasuryBalanceModel);
            var treasuryMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(treasuryAccount.Id);

            await AddWalletStampedDetailAsync(new AccountDetail(
                treasuryMaxNumber,
                newReserved ? decimal.Zero : voucher.Paid,
                newReserved ? voucher.Paid : decimal.Zero,
                Messages.ChangeReservationNote,
                OperationType.ExchangeVoucher,
                voucher.Number,
                treasuryNewBalance,
                treasuryAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                date));

            // Reserving records CancelReceiptVoucher in the session, because money leaves the
            // treasury. Unreserving records ExchangeVoucher, the same type
            // AddVoucherToSessionAsync uses for receive vouchers.
            var sessionOperationType = newReserved ? OperationType.CancelReceiptVoucher : OperationType.ExchangeVoucher;
            // A supplied session gets the line directly; otherwise a new session is opened for the
            // user with a zero decimal and the current branch. The new session's id is not
            // returned.
            if (sessionId != Guid.Empty)
            {
                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                    sessionId,
                    treasuryAccount.Id,
                    sessionOperationType,
                    voucher.Paid,
                    voucher.Number));
            }
            else
            {
                var session = new Session(user.Id, decimal.Zero, CurrentUser.CurrentBranchId!.Value);

                session.SessionDetails.Add(new SessionDetail(
                    session.Id,
                    treasuryAccount.Id,
                    sessionOperationType,
                    voucher.Paid,
                    voucher.Number));

                await UnitOfWork.Sessions.AddAsync(session);
            }
        }
        // The flag changes only after the ledger and session lines are queued, and the update DTO
        // takes the next sequence.
        voucher.ChangeReservation(newReserved);
        await voucher.ToUpdatedDto().PersistAsync<VoucherUpdatedDto>(voucher.Id, voucher.NextSequence(), CurrentUser, UnitOfWork);

        await UnitOfWork.CompleteAsync();

        // The success message tells which direction the toggle went, and the boolean result is the
        // new reservation state.
        var message = newReserved
            ? "تم حجز الواصل (شيك برسم التحصيل) بنجاح"
            : "تم رفع الحجز عن الواصل بنجاح";

        return Response.Success(newReserved, message);
    }
    /// <summary>
    /// Searches active accounts by name for pickers and returns key/value pairs; the AddVoucher
    /// permission gates it.
    /// </summary>
    public async Task<Response<IEnumerable<IxdaLor.ERP.Core.Shared.KeyValuePair>>> SearchAccountsAsync(string accountName)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
        {
            return _validation.Response;
        }

        var accounts = await UnitOfWork.Accounts.GetAccountsAsync(accountName, AsAccount.KeyVal, AsAccount.GetActiveAccounts);

        return Response.Success(accounts);
    }

    /// <summary>
    /// Same search as SearchAccountsAsync but projected to CustomModel, which carries more fields
    /// per account.
    /// </summary>
    public async Task<Response<IEnumerable<CustomModel>>> SearchAccountsMAsync(string accountName)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
        {
            return _validation.Response;
        }

        var accounts = await UnitOfWork.Accounts.GetAccountsAsync(accountName, AsAccount.CustomModel, AsAccount.GetActiveAccounts);

        return Response.Success(accounts);
    }

    /// <summary>
    /// Returns the raw GetMaxNumberAsync value for the type, the same number PreloadAsync puts in
    /// MaxNumber.
    /// </summary>
    public async Task<Response<int>> GetVoucherNumberAsync(VoucherType type)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.AddVoucher))
        {
            return _validation.Response;
        }

        var maxNumber = await UnitOfWork.Vouchers.GetMaxNumberAsync(type);

        return  Response.Success(maxNumber);
      
    }

    /// <summary>
    /// Only confirms that a voucher exists under ViewVoucher permission and echoes its id back.
    /// </summary>
    public async Task<Response<Guid>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewVoucher))
        {
            return _validation.Response;
        }

        var voucher = await UnitOfWork.Vouchers.FindAsync(id, true);

        if (voucher is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);
        }   

        return Response.Success(voucher.Id);
    }

    /// <summary>
    /// Cancels a voucher by posting reversing lines for the target, the payment (or holding)
    /// account and any discount. It then records a cancel line in a session unless the voucher is
    /// reserved and unreleased. Returns the session id used, or Guid.Empty when no session line is
    /// written.
    /// </summary>
    public async Task<Response<Guid>> CancelVoucherAsync(Guid id, Guid sessionId, Guid userId)
    {
        // Cancel uses the preflight without a date, so only the permission part applies here.
        var preflight = await EnsurePreconditionsAsync(EnumPermission.DeleteVoucher);
        if (preflight is not null) return preflight.Value;

        var voucher = await UnitOfWork.Vouchers.GetAccountByVoutcherIdAsync(id);

        if (voucher == null)
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);

        if (!WriteGuard.CheckOwnership(voucher.DepartmentId, out var forbiddenResponse))
            return forbiddenResponse;

        // A voucher that is already cancelled is refused, so its reversal lines are not posted
        // twice.
        if (voucher.IsCancel)
            return Response.Fail(ResponseState.Conflict, Messages.CannotCancelvoucher);

        // A released reservation cannot be cancelled; an unreleased one can, with its paid amount
        // reversed from the holding account.
        if (voucher.IsReserved && voucher.IsReleased)
            return Response.Fail(ResponseState.Conflict, Messages.CannotCancelReleasedVoucher);


        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);

        if (user == null)
            return  Response.Fail(ResponseState.NotFound, Messages.UserNotFound);



        // The account whose Paid is reversed starts as the voucher's payment account.
        var paymentAccount = voucher.PaymentAccount;

        // الواصل المحجوز غير المُحصَّل مبلغه في حساب شيكات برسم التحصيل
        if (voucher.IsReserved && !voucher.IsReleased)
        {
            // For a reserved, unreleased voucher the money is still in the holding account, so the
            // reversal targets it.
            paymentAccount = await UnitOfWork.Accounts.GetByNumberAsync(HoldingIncomingChequesAccountNumber);
            if (paymentAccount == null)
                return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);
        }

        // This lookup only checks that the bank still exists; a missing bank stops the cancel with
        // NotFound before any line is posted.
        if (voucher.PaymentAccount.Type == AccountType.PaymentMethod && voucher.BankId != null)
        {
            var bank = await UnitOfWork.Banks.FindAsync(voucher.BankId.Value);

            if (bank == null)
                return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
        }

        // This undoes the original target line. Exchange was a debit, so it is credited now;
        // receive was a credit, so it is debited now. For a receive voucher of Value 1000, this
        // posts a debit of 1000.
        var targetBalanceModel = new CalculateBalanceModel
        {
            AccountId = voucher.TargetAccountId,
            ProcessType = voucher.Type == VoucherType.Exchange ? AccountNature.Creditor : AccountNature.Debtor,
            Value = voucher.Value
        };
        var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(targetBalanceModel);
        // voucher.TargetAccount.Id and voucher.TargetAccountId name the same account, so the
        // number and balance refer to one account.
        var maxNumberT = await UnitOfWork.AccountDetails.GetMaxNumber(voucher.TargetAccount.Id);
        await AddWalletStampedDetailAsync(new AccountDetail(
            maxNumberT,
            voucher.Type == VoucherType.Exchange ? decimal.Zero : voucher.Value,
            voucher.Type == VoucherType.Exchange ? voucher.Value : decimal.Zero,
            Messages.CancelVocher,
            voucher.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher,
            voucher.Number,
            targetNewBalance,
            voucher.TargetAccount,
            user,
            CurrentUser.CurrentBranchId!.Value,
            voucher.Date));

        // This reverses the Paid line on the account chosen above: a debit for exchange and a
        // credit for receive. It is posted whatever the Paid amount is.
        var paymentBalanceModel = new CalculateBalanceModel
        {
            AccountId = paymentAccount.Id,
            ProcessType = voucher.Type == VoucherType.Exchange ? AccountNature.Debtor : AccountNature.Creditor,
            Value = voucher.Paid
        };
        var paymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(paymentBalanceModel);
        var maxNumberY = await UnitOfWork.AccountDetails.GetMaxNumber(paymentAccount.Id);
        await AddWalletStampedDetailAsync(new AccountDetail(
            maxNumberY,
            voucher.Type == VoucherType.Exchange ? voucher.Paid : decimal.Zero,
            voucher.Type == VoucherType.Exchange ? decimal.Zero : voucher.Paid,
            Messages.CancelVocher,
            voucher.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher,
            voucher.Number,
            paymentNewBalance,
            paymentAccount,
            user,
            CurrentUser.CurrentBranchId!.Value,
            voucher.Date));

        // Modify(true) is the voucher-side change for the cancel; it runs before discount and
        // session handling, and all of it is saved together at the end.
        voucher.Modify(true);

        // The discount reversal picks the earned or allowable discount account by type and takes
        // the side opposite to its creation.
        if (voucher.Discount > decimal.Zero)
        {
            var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync(EarnedDiscountAccountNumber);
            var allowableDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync(AllowableDiscountAccountNumber);

            var discountAccount = voucher.Type == VoucherType.Exchange ? earnedDiscountAccount : allowableDiscountAccount;
            var discountBalanceModel = new CalculateBalanceModel
            {
                AccountId = discountAccount.Id,
                ProcessType = voucher.Type == VoucherType.Exchange ? AccountNature.Debtor : AccountNature.Creditor,
                Value = voucher.Discount
            };
            var discountNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(discountBalanceModel);
            var maxNumberD = await UnitOfWork.AccountDetails.GetMaxNumber(discountAccount.Id);
            await AddWalletStampedDetailAsync(new AccountDetail(
                maxNumberD,
                voucher.Type == VoucherType.Exchange ? voucher.Discount : decimal.Zero,
                voucher.Type == VoucherType.Exchange ? decimal.Zero : voucher.Discount,
                Messages.CancelVocher,
                voucher.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher,
                voucher.Number,
                discountNewBalance,
                discountAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                voucher.Date));
        }

        // الواصل المحجوز غير المُحصَّل لا يُسجَّل في الجلسة
        var transferredSessionId = Guid.Empty;
        // A reserved, unreleased voucher never reached a session, so no session line is written
        // for it. In every other case paymentAccount equals voucher.PaymentAccount here.
        if (!(voucher.IsReserved && !voucher.IsReleased))
        {
            if (sessionId != Guid.Empty)
            {
                await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                    sessionId,
                    voucher.PaymentAccount.Id,
                    voucher.Type == VoucherType.Exchange ? OperationType.CancelExchangeVoucher : OperationType.CancelReceiptVoucher,
                    voucher.Paid,
                    voucher.Number));
                // The caller's session id is echoed back when one was supplied.
                transferredSessionId = sessionId;
            }
            else
            {
                // Without a session id, a new zero-valued session for the current branch carries
                // the cancel line, and its id is returned.
                var residualSession = new Session(user.Id, decimal.Zero, CurrentUser.CurrentBranchId!.Value);

                residualSession.SessionDetails.Add(new SessionDetail(
                    residualSession.Id,
                    voucher.PaymentAccount.Id,
                    voucher.Type == VoucherType.Exchange ? OperationType.CancelExchangeVoucher : OperationType.CancelReceiptVoucher,
                    voucher.Paid,
                    voucher.Number));

                await UnitOfWork.Sessions.AddAsync(residualSession);
                transferredSessionId = residualSession.Id;
            }
        }

        // The cancelled DTO takes the next sequence before the commit.
        await voucher.ToCancelledDto().PersistAsync<VoucherCancelledDto>(voucher.Id, voucher.NextSequence(), CurrentUser, UnitOfWork);

        await UnitOfWork.CompleteAsync();

        var successMessage =
           "تم إلغاء الواصل بنجاح";

        // The result is the session id that holds the cancel line, or Guid.Empty for a reserved,
        // unreleased voucher.
        return Response.Success(transferredSessionId, successMessage);
    }

    /// <summary>
    /// Edits an exchange voucher by posting only the differences. On the payment side, a changed
    /// account means the old one is debited by the old Paid and the new one credited by the new
    /// Paid; on the same account only the Paid delta is posted. The target side and the earned
    /// discount follow the same rule. Returns the target's balance, which is voucher.Balance when
    /// the target is untouched, and the last session id written.
    /// </summary>
    public async Task<Response<(decimal balance, Guid sessionId)>> EditExchangeAsync(Guid id, InputModel model)
    {
        var preflight = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, model.Date);
        if (preflight is not null) return preflight.Value;

        // This validation overload also receives the voucher id, unlike the create path.
        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.AddVoucher))
            return _validation.Response;

        var voucher = await UnitOfWork.Vouchers.GetAccountByVoutcherIdAsync(id);

        if (voucher == null)
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);

        if (!WriteGuard.CheckOwnership(voucher.DepartmentId, out var forbidden))
            return forbidden;

        if (voucher.IsCancel)
            return Response.Fail(ResponseState.Conflict, Messages.CannotCancelvoucher);

        // The old accounts are kept before the edit so their original amounts can be reversed.
        var oldTargetAccount = voucher.TargetAccount;
        var oldPaymentAccount = voucher.PaymentAccount;

        // When the payment account changes, two session calls follow and the later id is kept. If
        // model.SessionId is empty, each call opens a separate new session.
        Guid sessionId = Guid.Empty;
        // If the target side has no change, the stored balance is returned unchanged.
        decimal newTargetNewBalance = voucher.Balance;
        var newTargetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
        if (newTargetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        if (!WriteGuard.CheckOwnership(newTargetAccount.DepartmentId, out forbidden))
            return forbidden;

        var newPaymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (newPaymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(newPaymentAccount.DepartmentId, out forbidden))
            return forbidden;

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        IxdaLor.ERP.Core.Entities.Bank? bank = null;
        if (newPaymentAccount.Type == AccountType.PaymentMethod && model.BankId != null)
        {
            bank = await UnitOfWork.Banks.FindAsync(model.BankId.Value);

            if (bank == null)
                return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
        }


        // Switching payment accounts reverses the whole old Paid on the old account and posts the
        // whole new Paid on the new one, even when the amounts match.
        if (oldPaymentAccount.Id != newPaymentAccount.Id)
        {
            var oldPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = oldPaymentAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = voucher.Paid
            };

            var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(oldPaymentBalanceModel);

            var oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(oldPaymentAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                voucher.Paid,
                decimal.Zero,
                Messages.RecoveredPaidValueInExchangeVoucher,
                OperationType.CancelReceiptVoucher,
                model.Number,
                oldPaymentNewBalance,
                oldPaymentAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            // A negative value makes the session line a reversal; old Paid 500 is recorded as -500
            // against the old account.
            sessionId = await AddVoucherToSessionAsync(model, oldPaymentAccount, -voucher.Paid);

            var newPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = newPaymentAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.Paid
            };

            var newPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

            // The oldPaymentMaxNumber variable is reused here for the new payment account's line
            // number.
            oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newPaymentAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                decimal.Zero,
                model.Paid,
                Messages.PaidValueInExchangeVoucher,
                OperationType.ReceiptVoucher,
                model.Number,
                newPaymentNewBalance,
                newPaymentAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            sessionId = await AddVoucherToSessionAsync(model, newPaymentAccount);
        }
        else
        {
            // إذا إجمالي المدفوع لم يتغير لا داعي للنزول هنا وفي حالة تغير إجمالي المدفوع موجب او سالب هنا حيتي تعديله وفق تغيير القيمه
            if (model.Paid != voucher.Paid)
            {
                // في حال كان الرقم الناتج موجب يعني هذا أن الحساب حيادين بدفعة اضافيه
                var difference = model.Paid - voucher.Paid;


                // A positive difference is extra cash paid out, so it is credited; a negative one
                // is debited. For Paid going from 500 to 700 the credit is 200, and for 500 to 300
                // the debit is 200.
                var newPaymentBalanceModel = new CalculateBalanceModel
                {
                    AccountId = newPaymentAccount.Id,
                    ProcessType = difference > decimal.Zero ? AccountNature.Creditor : AccountNature.Debtor,
                    Value = Math.Abs(difference)
                };

                var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

                var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newPaymentAccount.Id);
                // تسجيل الدفعة في حسابات سجل الحركات :
                await AddWalletStampedDetailAsync(new AccountDetail(
                    maxNumber,
                    difference > decimal.Zero ? decimal.Zero : Math.Abs(difference),
                    difference > decimal.Zero ? Math.Abs(difference) : decimal.Zero,
                    Messages.PaidValueInExchangeVoucher,
                    OperationType.ReceiptVoucher,
                    model.Number,
                    oldPaymentNewBalance,
                    newPaymentAccount,
                    user,
                    CurrentUser.CurrentBranchId!.Value,
                    model.Date));

                // The signed difference goes to the session, so a reduction shows as a negative
                // amount such as -200.
                sessionId = await AddVoucherToSessionAsync(model, newPaymentAccount, difference);
            }

        }





        // التعامل مع حساب المستفيد في حال تغير سواء تغير الحساب او القيمة

        if (oldTargetAccount.Id != newTargetAccount.Id)
        {
            // The old target is credited by the old Value, which undoes its original debit.
            var oldPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = oldTargetAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = voucher.Value
            };

            var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(oldPaymentBalanceModel);

            var oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(oldTargetAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                decimal.Zero,
                voucher.Value,
                Messages.PaidValueInExchangeVoucher,
                OperationType.ReceiptVoucher,
                model.Number,
                oldPaymentNewBalance,
                oldTargetAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            // The new target is debited by the new Value, and that balance becomes the returned
            // and stored balance.
            var newPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = newTargetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Value
            };

            newTargetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

            oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newTargetAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                model.Value,
                decimal.Zero,
                Messages.PaidValueInExchangeVoucher,
                OperationType.ReceiptVoucher,
                model.Number,
                newTargetNewBalance,
                newTargetAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));
        }
        else
        {
            // On the same target, only a changed Value posts a line. From 1000 to 1200 it is a
            // debit of 200, and from 1000 to 900 a credit of 100.
            if (model.Value != voucher.Value)
            {
                var difference = model.Value - voucher.Value;

                var newPaymentBalanceModel = new CalculateBalanceModel
                {
                    AccountId = newTargetAccount.Id,
                    ProcessType = difference > decimal.Zero ? AccountNature.Debtor : AccountNature.Creditor,
                    Value = Math.Abs(difference)
                };

                newTargetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

                var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newTargetAccount.Id);
                // تسجيل الدفعة في حسابات سجل الحركات :
                await AddWalletStampedDetailAsync(new AccountDetail(
                    maxNumber,
                    difference > decimal.Zero ? Math.Abs(difference) : decimal.Zero,
                    difference > decimal.Zero ? decimal.Zero : Math.Abs(difference),
                    Messages.PaidValueInExchangeVoucher,
                    OperationType.ReceiptVoucher,
                    model.Number,
                    newTargetNewBalance,
                    newTargetAccount,
                    user,
                    CurrentUser.CurrentBranchId!.Value,
                    model.Date));
            }
        }

        // تعديل الخصم
        if (model.Discount != voucher.Discount)
        {
            // The discount delta is signed. From 100 to 40 the difference is -60, which debits the
            // earned discount account by 60, and a rise is credited.
            var difference = model.Discount - voucher.Discount;
            var earnedDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync(EarnedDiscountAccountNumber);
            var oldPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = earnedDiscountAccount.Id,
                ProcessType = difference > decimal.Zero ? AccountNature.Creditor : AccountNature.Debtor,
                Value = Math.Abs(difference)
            };

            var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(oldPaymentBalanceModel);

            var oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(earnedDiscountAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                difference > decimal.Zero ? decimal.Zero : Math.Abs(difference),
                difference > decimal.Zero ? Math.Abs(difference) : decimal.Zero,
                Messages.DiscountValueInExchangeVoucher,
                OperationType.ReceiptVoucher,
                model.Number,
                oldPaymentNewBalance,
                earnedDiscountAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));
        }

        // تحديث بيانات الواصل
        voucher.Modify(model.Value, model.Paid, model.Discount, newTargetNewBalance, newTargetAccount,
                      newPaymentAccount, user, model.Type, model.Date, model.Note, model.CheckNumber, bank,
                      voucher.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher, model.Number.ToString());

        // The update DTO takes the next sequence after the Modify call above, and one
        // CompleteAsync saves the deltas and the voucher together.
        await voucher.ToUpdatedDto().PersistAsync<VoucherUpdatedDto>(voucher.Id, voucher.NextSequence(), CurrentUser, UnitOfWork);
        await UnitOfWork.CompleteAsync();


        // SuccessEdit returns the target balance and the last session id, or Guid.Empty when Paid
        // and its account are unchanged.
        return Response.SuccessEdit((newTargetNewBalance, sessionId));
    }

    /// <summary>
    /// Edits a receive voucher with the same delta rules as EditExchangeAsync but with every side
    /// flipped. Reserved vouchers are refused, so edits never touch the holding account.
    /// </summary>
    public async Task<Response<(decimal balance, Guid sessionId)>> EditReceiveAsync(Guid id, InputModel model)
    {
        var preflight = await EnsurePreconditionsAsync(EnumPermission.AddVoucher, model.Date);
        if (preflight is not null) return preflight.Value;

        if (!await _validation.IsCorrectAsync(id, model, EnumPermission.AddVoucher))
            return _validation.Response;

        var voucher = await UnitOfWork.Vouchers.GetAccountByVoutcherIdAsync(id);

        if (voucher == null)
            return Response.Fail(ResponseState.NotFound, Messages.VoucherNotFound);

        if (!WriteGuard.CheckOwnership(voucher.DepartmentId, out var forbidden))
            return forbidden;

        if (voucher.IsCancel)
            return Response.Fail(ResponseState.Conflict, Messages.CannotCancelvoucher);

        // Editing a reserved receipt is refused; its money sits in the holding account, which the
        // delta logic below does not touch.
        if (voucher.IsReserved)
            return Response.Fail(ResponseState.Conflict, Messages.CannotEditReservedVoucher);

        var oldTargetAccount = voucher.TargetAccount;
        var oldPaymentAccount = voucher.PaymentAccount;

        // The stored balance is the result unless the target side changes.
        decimal newTargetNewBalance = voucher.Balance;
        Guid sessionId = Guid.Empty;

        var newTargetAccount = await UnitOfWork.Accounts.FindAsync(model.TargetAccountId);
        if (newTargetAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);

        if (!WriteGuard.CheckOwnership(newTargetAccount.DepartmentId, out forbidden))
            return forbidden;

        var newPaymentAccount = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId);
        if (newPaymentAccount == null)
            return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

        if (!WriteGuard.CheckOwnership(newPaymentAccount.DepartmentId, out forbidden))
            return forbidden;

        var user = await UnitOfWork.Users.FindAsync(CurrentUser.Id);
        if (user == null)
            return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

        IxdaLor.ERP.Core.Entities.Bank? bank = null;
        if (newPaymentAccount.Type == AccountType.PaymentMethod && model.BankId != null)
        {
            bank = await UnitOfWork.Banks.FindAsync(model.BankId.Value);

            if (bank == null)
                return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
        }




        // Moving to another payment account credits the old one by the old Paid, which reverses
        // the receipt there.
        if (oldPaymentAccount.Id != newPaymentAccount.Id)
        {
            var oldPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = oldPaymentAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = voucher.Paid
            };

            var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(oldPaymentBalanceModel);

            var oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(oldPaymentAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                decimal.Zero,
                voucher.Paid,
                Messages.RecoveredPaidValueInReceiptVoucher,
                OperationType.CancelExchangeVoucher,
                model.Number,
                oldPaymentNewBalance,
                oldPaymentAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            // The old account's session line carries the negative old Paid, for example -800.
            sessionId = await AddVoucherToSessionAsync(model, oldPaymentAccount, -voucher.Paid);

            // The new payment account is debited by the full new Paid.
            var newPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = newPaymentAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = model.Paid
            };

            var newPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

            oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newPaymentAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                model.Paid,
                decimal.Zero,
                Messages.RecoveredPaidValueInReceiptVoucher,
                OperationType.CancelExchangeVoucher,
                model.Number,
                newPaymentNewBalance,
                newPaymentAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            // This second session call determines the returned session id.
            sessionId = await AddVoucherToSessionAsync(model, newPaymentAccount);
        }
        else
        {
            // إذا إجمالي المدفوع لم يتغير لا داعي للنزول هنا وفي حالة تغير إجمالي المدفوع موجب او سالب هنا حيتي تعديله وفق تغيير القيمه
            if (model.Paid != voucher.Paid)
            {
                // في حال كان الرقم الناتج موجب يعني هذا أن الحساب حيادين بدفعة اضافيه
                var difference = model.Paid - voucher.Paid;


                // For receipts a positive Paid difference is more money in, so it is debited; for
                // example, 800 to 1000 posts a debit of 200.
                var newPaymentBalanceModel = new CalculateBalanceModel
                {
                    AccountId = newPaymentAccount.Id,
                    ProcessType = difference > decimal.Zero ? AccountNature.Debtor : AccountNature.Creditor,
                    Value = Math.Abs(difference)
                };

                var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

                var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newPaymentAccount.Id);
                // تسجيل الدفعة في حسابات سجل الحركات :
                await AddWalletStampedDetailAsync(new AccountDetail(
                    maxNumber,
                    difference > decimal.Zero ? Math.Abs(difference) : decimal.Zero,
                    difference > decimal.Zero ? decimal.Zero : Math.Abs(difference),
                    Messages.PaidValueInReciveVoucher,
                    OperationType.ExchangeVoucher,
                    model.Number,
                    oldPaymentNewBalance,
                    newPaymentAccount,
                    user,
                    CurrentUser.CurrentBranchId!.Value,
                    model.Date));

                // The signed difference is recorded in the session, matching the debit or credit
                // above.
                sessionId = await AddVoucherToSessionAsync(model, newPaymentAccount, difference);
            }

        }





        // التعامل مع حساب المستفيد في حال تغير سواء تغير الحساب او القيمة

        if (oldTargetAccount.Id != newTargetAccount.Id)
        {
            // The old target is debited by the old Value to undo its original credit.
            var oldPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = oldTargetAccount.Id,
                ProcessType = AccountNature.Debtor,
                Value = voucher.Value
            };

            var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(oldPaymentBalanceModel);

            var oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(oldTargetAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                voucher.Value,
                decimal.Zero,
                Messages.PaidValueInReciveVoucher,
                OperationType.ExchangeVoucher,
                model.Number,
                oldPaymentNewBalance,
                oldTargetAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));

            // The new target is credited by the new Value, and its balance becomes the voucher's
            // Balance.
            var newPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = newTargetAccount.Id,
                ProcessType = AccountNature.Creditor,
                Value = model.Value
            };

            newTargetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

            oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newTargetAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                decimal.Zero,
                model.Value,
                Messages.PaidValueInReciveVoucher,
                OperationType.ExchangeVoucher,
                model.Number,
                newTargetNewBalance,
                newTargetAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));
        }
        else
        {
            if (model.Value != voucher.Value)
            {
                var difference = model.Value - voucher.Value;

                // A higher Value credits the target by the difference and a lower one debits it;
                // for example, 1000 to 700 debits 300.
                var newPaymentBalanceModel = new CalculateBalanceModel
                {
                    AccountId = newTargetAccount.Id,
                    ProcessType = difference > decimal.Zero ? AccountNature.Creditor : AccountNature.Debtor,
                    Value = Math.Abs(difference)
                };

                newTargetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(newPaymentBalanceModel);

                var maxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(newTargetAccount.Id);
                // تسجيل الدفعة في حسابات سجل الحركات :
                await AddWalletStampedDetailAsync(new AccountDetail(
                    maxNumber,
                    difference > decimal.Zero ? decimal.Zero : Math.Abs(difference),
                    difference > decimal.Zero ? Math.Abs(difference) : decimal.Zero,
                    Messages.PaidValueInReciveVoucher,
                    OperationType.ExchangeVoucher,
                    model.Number,
                    newTargetNewBalance,
                    newTargetAccount,
                    user,
                    CurrentUser.CurrentBranchId!.Value,
                    model.Date));
            }
        }

        // تعديل الخصم
        if (model.Discount != voucher.Discount)
        {
            // The allowable discount account takes the signed difference: a rise is debited and a
            // fall credited, for example 50 to 80 posts a debit of 30.
            var difference = model.Discount - voucher.Discount;

            var allowableDiscountAccount = await UnitOfWork.Accounts.GetByNumberAsync(AllowableDiscountAccountNumber);

            var oldPaymentBalanceModel = new CalculateBalanceModel
            {
                AccountId = allowableDiscountAccount.Id,
                ProcessType = difference > decimal.Zero ? AccountNature.Debtor : AccountNature.Creditor,
                Value = Math.Abs(difference)
            };

            var oldPaymentNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(oldPaymentBalanceModel);

            var oldPaymentMaxNumber = await UnitOfWork.AccountDetails.GetMaxNumber(allowableDiscountAccount.Id);
            // تسجيل الدفعة في حسابات سجل الحركات :
            await AddWalletStampedDetailAsync(new AccountDetail(
                oldPaymentMaxNumber,
                difference > decimal.Zero ? Math.Abs(difference) : decimal.Zero,
                difference > decimal.Zero ? decimal.Zero : Math.Abs(difference),
                Messages.PaidValueInReciveVoucher,
                OperationType.ExchangeVoucher,
                model.Number,
                oldPaymentNewBalance,
                allowableDiscountAccount,
                user,
                CurrentUser.CurrentBranchId!.Value,
                model.Date));
        }

        // تحديث بيانات الواصل
        voucher.Modify(model.Value, model.Paid, model.Discount, newTargetNewBalance, newTargetAccount,
                      newPaymentAccount, user, model.Type, model.Date, model.Note, model.CheckNumber, bank,
                      voucher.Type == VoucherType.Receive ? OperationType.ExchangeVoucher : OperationType.ReceiptVoucher, model.Number.ToString());

        // The update DTO and all delta lines are saved in one CompleteAsync call.
        await voucher.ToUpdatedDto().PersistAsync<VoucherUpdatedDto>(voucher.Id, voucher.NextSequence(), CurrentUser, UnitOfWork);
        await UnitOfWork.CompleteAsync();


        // The result mirrors EditExchangeAsync: the target balance and the last session id.
        return Response.SuccessEdit((newTargetNewBalance, sessionId));
    
    }

    /// <summary>
    /// بيطبّق بيانات العملة الأجنبية على الواصل — لو مفيش عملة بيمسح بيانات العملة،
    /// ولو فيه عملة بيتحقق من وجودها ومن سعر الصرف، وبيرجع خطأ Response لو فيه مشكلة
    /// </summary>
    private async Task<Response?> ApplyVoucherCurrencyAsync(Voucher voucher, InputModel model)
    {
        // With a currency id, the currency must exist and not be deleted, and ExchangeRate must be
        // present and above zero. ForeignValue is passed through without a check. The method
        // returns a failure response or null, and callers continue only on null.
        if (model.CurrencyId.HasValue)
        {
            var currencyId = model.CurrencyId.Value;
            var currency = await UnitOfWork.Currencies.FindAsync(currencyId);
            // A soft-deleted currency counts as not found.
            if (currency is null || currency.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

            // A rate of 0, a negative rate or a missing rate all give BadRequest; for example, a
            // rate of 0 fails here.
            if (!model.ExchangeRate.HasValue || model.ExchangeRate.Value <= 0)
                return Response.Fail(ResponseState.BadRequest, Messages.ExchangeRateRequired);

            // The currency entity, rate and foreign value are stored on the voucher together.
            voucher.SetCurrency(currency, model.ExchangeRate, model.ForeignValue);
        }
        else
        {
            // Without a currency id, all three currency fields are cleared on the voucher.
            voucher.SetCurrency(null, null, null);
        }
        return null;
    }

    /// <summary>
    /// بيضيف تفصيلة قيد واحدة في سجل حركات الحساب مربوطة بمحفظة الدينار الخاصة بالحساب
    /// </summary>
    private async Task AddWalletStampedDetailAsync(AccountDetail detail)
    {
        // The account's dinar wallet is created if needed before the line is added, so every
        // ledger line written through this method carries a wallet id.
        var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(detail.Account, CancellationToken.None);
        // The wallet id must be on the detail before AddAsync so the stored line and the published
        // transaction agree.
        detail.SetWalletId(wallet.Id);

        // The current branch fills the department only when the detail has none, so a department
        // already set on the detail is kept.
        if (!detail.DepartmentId.HasValue)
            detail.SetDepartmentId(CurrentUser.CurrentBranchId!.Value);

        await UnitOfWork.AccountDetails.AddAsync(detail);

        // The wallet transaction is published only when event sourcing is enabled, after the
        // detail is added.
        if (UnitOfWork.IsEventSourcingEnabled)
            await WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
    }


    /// <summary>
    /// Adds one session line for a voucher's payment account, either to the session in
    /// model.SessionId or to a new session, and returns that session's id. The operation type is
    /// ReceiptVoucher for exchange and ExchangeVoucher for receive. The optional value replaces
    /// model.Paid, which is how edits record signed deltas such as -500.
    /// </summary>
    private async Task<Guid> AddVoucherToSessionAsync(InputModel model, IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account paymentAccount, decimal? value = null)
    {
        // Guid.Empty in the model means there is no open session to reuse.
        if (model.SessionId != Guid.Empty)
        {
            await UnitOfWork.SessionDetails.AddAsync(new SessionDetail(
                model.SessionId,
                paymentAccount.Id,
                model.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher,
                value ?? model.Paid,
                model.Number));
            // The caller's session id is returned unchanged when it was used.
            return model.SessionId;
        }

        // The new session is opened by the current user with a zero decimal amount in the current
        // branch.
        var session = new Session(CurrentUser.Id, decimal.Zero, CurrentUser.CurrentBranchId!.Value);

        // The line is attached through the session's collection with the new session's id before
        // the session itself is added.
        session.SessionDetails.Add(new SessionDetail(
            session.Id,
            paymentAccount.Id,
            model.Type == VoucherType.Exchange ? OperationType.ReceiptVoucher : OperationType.ExchangeVoucher,
            value ?? model.Paid,
            model.Number));

        await UnitOfWork.Sessions.AddAsync(session);
        // The id of the newly created session is returned so the caller can keep using that
        // session.
        return session.Id;
    }
}
