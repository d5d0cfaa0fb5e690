/*
 * Records opening ("started") balances as account detail entries, either one per account from
 * caller-supplied input models or in bulk from imported customer and supplier lists, and can post
 * a single balancing entry on the account with number 20200001. Each public write path checks the
 * EditAccount permission, the WriteGuard financial-operation gate and that the acting user exists.
 * The two import methods resolve each imported row to a system account, skip duplicates and
 * accounts that already hold a started balance, and build InputModel items. They then hand those
 * items to CreateAsync and, if the debit and credit totals differ, to
 * AddShareCapitalCounterpartAsync. Each of those two calls finishes with its own
 * UnitOfWork.CompleteAsync.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Application.Validations.StartedBalances;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.StartedBalances;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.StartedBalances;

public class StartedBalanceBusiness : Business
{
    /// <summary>
    /// Built once per instance from the current user and reused by every method. Its Response
    /// property carries the failure returned when IsCorrectAsync reports false.
    /// </summary>
    private readonly StartedBalanceValidation _validation;

    public StartedBalanceBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new StartedBalanceValidation(parameters.CurrentUser);
    }

    /// <summary>
    /// Same permission check as the write paths, then returns key/value pairs for accounts matching
    /// the name, filtered by AsAccount.GetActiveAccounts. On failure the non-generic validation
    /// response is cast to the generic response type.
    /// </summary>
    public async Task<Response<IEnumerable<KeyValuePair>>> SearchAccountAsync(string accountName)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditAccount)) return (Response<IEnumerable<KeyValuePair>>)_validation.Response;
        return Response.Success(await UnitOfWork.Accounts.GetAccountsAsync(accountName, AsAccount.KeyVal, AsAccount.GetActiveAccounts));
    }

    /// <summary>
    /// Validates once, then loops over the models, adding one entry per model. A missing account or
    /// a failed ownership check returns at once, before CompleteAsync is called, so the entries
    /// added earlier in the same call are not passed to CompleteAsync by this method.
    /// </summary>
    public async Task<Response> CreateAsync(ICollection<InputModel> models, Guid userId)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditAccount))
        {
            return _validation.Response;
        }

        if (!WriteGuard.CanPerformFinancialOperation(out var guardResult))
        {
            return guardResult;
        }

        var user = await UnitOfWork.Users.FindAsync(userId);
        if (user is null)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.UserNotFound);
        }

        foreach (var model in models)
        {
            var account = await UnitOfWork.Accounts.FindAsync(model.AccountId);
            if (account is null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.AccountNotFound + " " + model.AccountName);
            }

            if (!WriteGuard.CheckOwnership(account.DepartmentId, out var ownerResult))
            {
                return ownerResult;
            }

            // The amount used for the running balance is chosen by BalanceType: a Debtor model
            // with DebtorBalance 400 gives Value 400, and a Creditor model uses CreditorBalance
            // instead.
            var balanceModel = new CalculateBalanceModel
            {
                AccountId = account.Id,
                ProcessType = model.BalanceType,
                Value = model.BalanceType == AccountNature.Debtor 
                    ? model.DebtorBalance
                    : model.CreditorBalance
            };

            // Computed before this entry is added, so the stored new balance already includes this
            // entry's amount as described by balanceModel.
            var newBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(balanceModel);

            // The wallet is resolved or created here because its Id must be set on the detail
            // before it is added and published.
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(account);

            // The entry number comes from GetMaxNumber for this account, and both debit and credit
            // amounts are stored as given, alongside the precomputed running balance.
            var detail = new AccountDetail(
                  await UnitOfWork.AccountDetails.GetMaxNumber(account.Id),
                  model.DebtorBalance,
                  model.CreditorBalance,
                  model.Description,
                  OperationType.StartedBalance,
                  -1,
                  newBalance,
                  account,
                  user,
                  CurrentUser.CurrentBranchId.Value,
                  DateTime.Now);

            detail.SetWalletId(wallet.Id);

            // Falls back to the current branch when the constructed detail has no department.
            if (detail.DepartmentId == null) detail.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
            
            await UnitOfWork.AccountDetails.AddAsync(detail);

            // Publishing happens after AddAsync and before the single CompleteAsync at the end of
            // the loop.
            if (UnitOfWork.IsEventSourcingEnabled)
            {
                await WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
            }
        }

        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate();
    }

    /// <summary>
    /// Posts one entry that offsets the difference between the given debit and credit totals. For
    /// example, debtor 1000 and creditor 300 give a difference of 700, which is posted as a credit
    /// of 700. A difference of -200 is posted as a debit of 200.
    /// </summary>
    public async Task<Response> AddShareCapitalCounterpartAsync(decimal totalDebtor, decimal totalCreditor, Guid userId, string? description = null)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditAccount))
        {
            return _validation.Response;
        }

        if (!WriteGuard.CanPerformFinancialOperation(out var guardResult))
        {
            return guardResult;
        }

        var user = await UnitOfWork.Users.FindAsync(userId);
        if (user is null)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.UserNotFound);
        }

        var balanceDifference = totalDebtor - totalCreditor;
        
        // A zero difference returns success with a message and writes nothing.
        if (balanceDifference == 0)
        {
            return Response.Success("القيد متوازن، لا حاجة لإضافة طرف مقابل");
        }

        // The balancing account is looked up by this fixed number, and the method fails if no
        // account has it.
        var shareCapitalAccount = await UnitOfWork.Accounts.GetByNumberAsync("20200001");
        if (shareCapitalAccount is null)
        {
            return Response.Fail(ResponseState.BadRequest, "حساب رأس المال غير موجود");
        }

        // A positive difference means debits exceed credits, so the balancing entry is a credit,
        // and the other way round. Value is always the absolute difference.
        var balanceModel = new CalculateBalanceModel
        {
            AccountId = shareCapitalAccount.Id,
            ProcessType = balanceDifference > 0 ? AccountNature.Creditor : AccountNature.Debtor,
            Value = Math.Abs(balanceDifference)
        };

        var shareCapitalNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(balanceModel);

        var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(shareCapitalAccount);

        // Exactly one of the debit and credit arguments is non-zero, matching ProcessType above.
        var detail = new AccountDetail(
              await UnitOfWork.AccountDetails.GetMaxNumber(shareCapitalAccount.Id),
              balanceDifference < 0 ? Math.Abs(balanceDifference) : 0,
              balanceDifference > 0 ? balanceDifference : 0,
              description ?? "رصيد افتتاحي - طرف مقابل",
              OperationType.StartedBalance,
              -1,
              shareCapitalNewBalance,
              shareCapitalAccount,
              user,
              CurrentUser.CurrentBranchId.Value,
              DateTime.Now);

        detail.SetWalletId(wallet.Id);

        if (detail.DepartmentId == null) detail.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

        await UnitOfWork.AccountDetails.AddAsync(detail);

        if (UnitOfWork.IsEventSourcingEnabled)
        {
            await WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
        }

        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate();
    }

    /// <summary>
    /// Returns the number of rows queued for entry together with a summary message. Rows with a
    /// zero balance or a blank name are skipped without being counted anywhere.
    /// </summary>
    public async Task<Response<int>> AddOpeningBalanceFromImportedCustomersAsync(
        List<IxdaLor.ERP.Core.Models.ImportJalnolix.ImportJalnolixCustomer> importedCustomers,
        Guid userId,
        string? description = null,
        bool addShareCapitalCounterpart = true)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditAccount))
            return new Response<int>(_validation.Response);

        if (!WriteGuard.CanPerformFinancialOperation(out var guardResult))
            return new Response<int>(guardResult);

        var user = await UnitOfWork.Users.FindAsync(userId);
        if (user is null)
            return new Response<int>(Response.Fail(ResponseState.BadRequest, Messages.UserNotFound));

        int processedCount = 0;
        int skippedCount = 0;
        int alreadyHasBalanceCount = 0;
        var errors = new List<string>();
        var inputModels = new List<InputModel>();
        var processedAccountIds = new HashSet<Guid>();
        
        foreach (var importedCustomer in importedCustomers)
        {
            try
            {
                // BalanceEdit takes precedence over Balance, and a row with neither is treated as
                // zero.
                var balance = importedCustomer.BalanceEdit ?? importedCustomer.Balance ?? 0;
                
                if (balance == 0 || string.IsNullOrWhiteSpace(importedCustomer.Name))
                {
                    continue;
                }

                // Search by name first, then fallback to phone if name not found
                var customersResult = await UnitOfWork.Customers.SearchAsync(
                    new Core.Models.Customer.FilterModel { Name = importedCustomer.Name },
                    c => new { c.Id, c.AccountId, AccountName = c.Account.Name });

                // Prefers a result whose trimmed account name matches exactly and
                // case-sensitively, and otherwise takes the first search result whatever its name.
                var systemCustomer = customersResult?.Data?.FirstOrDefault(x => string.Equals(x.AccountName?.Trim(), importedCustomer.Name?.Trim(), StringComparison.Ordinal))
                                     ?? customersResult?.Data?.FirstOrDefault();

                // Fallback: try phone number if name didn't match
                if (systemCustomer == null && !string.IsNullOrWhiteSpace(importedCustomer.PhoneNumber))
                {
                    var phoneCustomersResult = await UnitOfWork.Customers.SearchAsync(
                        new Core.Models.Customer.FilterModel { PhoneNumber = importedCustomer.PhoneNumber },
                        c => new { c.Id, c.AccountId, AccountName = c.Account.Name });
                    systemCustomer = phoneCustomersResult?.Data?.FirstOrDefault();
                }

                if (systemCustomer == null)
                {
                    errors.Add($"الزبون '{importedCustomer.Name}' (رقم Jalnolix: {importedCustomer.Number}) غير موجود");
                    skippedCount++;
                    continue;
                }

                // HashSet.Add returns false for an account already seen in this batch, so a second
                // row resolving to the same account is dropped silently and left out of every
                // counter.
                if (!processedAccountIds.Add(systemCustomer.AccountId))
                {
                    continue;
                }

                // Accounts that already hold a started balance are counted separately and never
                // overwritten.
                if (await UnitOfWork.AccountDetails.HasStartedBalanceAsync(systemCustomer.AccountId))
                {
                    alreadyHasBalanceCount++;
                    continue;
                }

                // Positive balances become debits and negative ones become credits of the absolute
                // value. Zero never reaches here.
                var (balanceType, debtorBalance, creditorBalance) = GetBalanceType(balance);

                inputModels.Add(new InputModel
                {
                    AccountId = systemCustomer.AccountId,
                    AccountName = systemCustomer.AccountName,
                    BalanceType = balanceType,
                    DebtorBalance = debtorBalance,
                    CreditorBalance = creditorBalance,
                    Description = description ?? $"رصيد افتتاحي - {importedCustomer.Name}"
                });

                processedCount++;
            }
            catch (Exception exception)
            {
                errors.Add($"خطأ في الزبون '{importedCustomer.Name}': {exception.Message}");
                skippedCount++;
            }
        }

        if (inputModels.Any())
        {
            // CreateAsync repeats the permission, guard and user checks, and it saves these
            // entries before any counterpart is written. If the counterpart then fails, that
            // failure is returned after the balances have already gone through CompleteAsync.
            var result = await CreateAsync(inputModels, userId);
            if (!result.IsValid) return new Response<int>(result);

            if (addShareCapitalCounterpart)
            {
                // Totals are taken from the queued models only. For example, debits of 500 and 200
                // with a credit of 100 give 700 against 100, so a credit counterpart of 600 is
                // posted.
                var totalDebtor = inputModels.Sum(x => x.DebtorBalance);
                var totalCreditor = inputModels.Sum(x => x.CreditorBalance);
                
                if (totalDebtor != totalCreditor)
                {
                    var counterResult = await AddShareCapitalCounterpartAsync(
                        totalDebtor,
                        totalCreditor,
                        userId,
                        description ?? "رصيد افتتاحي - طرف مقابل");
                    if (!counterResult.IsValid) return new Response<int>(counterResult);
                }
            }
        }

        var message = $"تم إدخال الرصيد الافتتاحي لـ {processedCount} زبون";
        if (alreadyHasBalanceCount > 0) message += $". تم تخطّي {alreadyHasBalanceCount} زبون لوجود رصيد افتتاحي مسبق";
        if (skippedCount > 0) message += $". فشل {skippedCount} زبون";
        // Only the first five error texts are appended to the message, although skippedCount still
        // counts all failures.
        if (errors.Any()) message += $". الأخطاء: {string.Join(", ", errors.Take(5))}";

        return Response.Success(processedCount, message);
    }

    /// <summary>
    /// Same flow as the customer import, with two differences: supplier search has no phone
    /// fallback, and its result is enumerated directly rather than through a Data property.
    /// </summary>
    public async Task<Response<int>> AddOpeningBalanceFromImportedSuppliersAsync(
        List<IxdaLor.ERP.Core.Models.ImportJalnolix.ImportJalnolixCustomer> importedSuppliers,
        Guid userId,
        string? description = null,
        bool addShareCapitalCounterpart = true)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.EditAccount))
            return new Response<int>(_validation.Response);

        if (!WriteGuard.CanPerformFinancialOperation(out var guardResult))
            return new Response<int>(guardResult);

        var user = await UnitOfWork.Users.FindAsync(userId);
        if (user is null)
            return new Response<int>(Response.Fail(ResponseState.BadRequest, Messages.UserNotFound));

        int processedCount = 0;
        int skippedCount = 0;
        int alreadyHasBalanceCount = 0;
        var errors = new List<string>();
        var inputModels = new List<InputModel>();
        var processedAccountIds = new HashSet<Guid>();

        foreach (var importedSupplier in importedSuppliers)
        {
            try
            {
                var balance = importedSupplier.BalanceEdit ?? importedSupplier.Balance ?? 0;
                
                if (balance == 0 || string.IsNullOrWhiteSpace(importedSupplier.Name))
                {
                    continue;
                }

                var suppliersResult = await UnitOfWork.Suppliers.SearchAsync(
                    new Core.Models.Supplier.FilterModel { Name = importedSupplier.Name },
                    s => new { s.Id, s.AccountId, AccountName = s.Account.Name });

                // Exact trimmed ordinal name match first, otherwise the first supplier returned.
                var systemSupplier = suppliersResult?.FirstOrDefault(x => string.Equals(x.AccountName?.Trim(), importedSupplier.Name?.Trim(), StringComparison.Ordinal))
                                     ?? suppliersResult?.FirstOrDefault();

                if (systemSupplier == null)
                {
                    errors.Add($"المورد '{importedSupplier.Name}' (رقم Jalnolix: {importedSupplier.Number}) غير موجود");
                    skippedCount++;
                    continue;
                }

                // A duplicate supplier account within the batch is skipped silently and left out
                // of every counter.
                if (!processedAccountIds.Add(systemSupplier.AccountId))
                {
                    continue;
                }

                if (await UnitOfWork.AccountDetails.HasStartedBalanceAsync(systemSupplier.AccountId))
                {
                    alreadyHasBalanceCount++;
                    continue;
                }

                var (balanceType, debtorBalance, creditorBalance) = GetBalanceType(balance);

                inputModels.Add(new InputModel
                {
                    AccountId = systemSupplier.AccountId,
                    AccountName = systemSupplier.AccountName,
                    BalanceType = balanceType,
                    DebtorBalance = debtorBalance,
                    CreditorBalance = creditorBalance,
                    Description = description ?? $"رصيد افتتاحي - {importedSupplier.Name}"
                });

                processedCount++;
            }
            catch (Exception exception)
            {
                errors.Add($"خطأ في المورد '{importedSupplier.Name}': {exception.Message}");
                skippedCount++;
            }
        }

        // The counterpart step here works as in the customer import: balances are saved first, and
        // the counterpart is posted only when the totals differ.
        if (inputModels.Any())
        {
            var result = await CreateAsync(inputModels, userId);
            if (!result.IsValid) return new Response<int>(result);

            if (addShareCapitalCounterpart)
            {
                var totalDebtor = inputModels.Sum(x => x.DebtorBalance);
                var totalCreditor = inputModels.Sum(x => x.CreditorBalance);
                
                if (totalDebtor != totalCreditor)
                {
                    var counterResult = await AddShareCapitalCounterpartAsync(
                        totalDebtor,
                        totalCreditor,
                        userId,
                        description ?? "رصيد افتتاحي - طرف مقابل");
                    if (!counterResult.IsValid) return new Response<int>(counterResult);
                }
            }
        }

        var message = $"تم إدخال الرصيد الافتتاحي لـ {processedCount} مورد";
        if (alreadyHasBalanceCount > 0) message += $". تم تخطّي {alreadyHasBalanceCount} مورد لوجود رصيد افتتاحي مسبق";
        if (skippedCount > 0) message += $". فشل {skippedCount} مورد";
        // As with customers, at most five error texts are included in the message.
        if (errors.Any()) message += $". الأخطاء: {string.Join(", ", errors.Take(5))}";

        return Response.Success(processedCount, message);
    }

    /// <summary>
    /// Maps a signed balance to a nature plus separate debit and credit amounts. For example, 400
    /// gives (Debtor, 400, 0) and -250 gives (Creditor, 0, 250). Zero would fall into the Creditor
    /// branch, but both callers filter it out first.
    /// </summary>
    private (AccountNature balanceType, decimal debtorBalance, decimal creditorBalance) GetBalanceType(decimal balance)
    {
        if (balance > 0)
        {
            return (AccountNature.Debtor, balance, 0);
        }
        else
        {
            return (AccountNature.Creditor, 0, Math.Abs(balance));
        }
    }
}
