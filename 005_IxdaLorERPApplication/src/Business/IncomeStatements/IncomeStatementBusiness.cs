/*
 * Builds the income statement and records the period-closing entries for the current user's
 * branch. Each public operation first runs the ViewIncomeStatment permission check through
 * AccountingReportValidation and returns its failure response if the check fails.
 * GetIncomeStatementAsync combines account-tree rows with adjusted product-account rows.
 * SaveProfitAsync posts a profit or loss line to account "20300001".
 * CalculateCurrentInventoriesPrice is refused once account "50200001" has a positive balance, and
 * SaveEndingInventoryAsync updates purchase prices and credits that account. Writes are staged on
 * UnitOfWork and committed by CompleteAsync at the end.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Application.Validations.AccountingReports;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Business.IncomeStatements
{
    public class IncomeStatementBusiness : Business
    {
        /// <summary>
        /// Built from the current user; after a failed IsCorrectAsync its Response holds the
        /// failure that callers return unchanged.
        /// </summary>
        private readonly AccountingReportValidation _validation;

        public IncomeStatementBusiness(ApplicationParameters parameters)
            : base(parameters)
        {
            _validation = new(parameters.CurrentUser);
        }

        /// <summary>
        /// The overloads chain down to the full version, defaulting to no department filter,
        /// excludeInternal false and crossBranches false.
        /// </summary>
        public Task<Response<List<TrialBalanceModel>>> GetIncomeStatementAsync()
        {
            return GetIncomeStatementAsync(null);
        }

        public Task<Response<List<TrialBalanceModel>>> GetIncomeStatementAsync(Guid? departmentId)
        {
            return GetIncomeStatementAsync(departmentId, false, false);
        }

        public Task<Response<List<TrialBalanceModel>>> GetIncomeStatementAsync(Guid? departmentId, bool excludeInternal)
        {
            return GetIncomeStatementAsync(departmentId, excludeInternal, false);
        }

        public async Task<Response<List<TrialBalanceModel>>> GetIncomeStatementAsync(Guid? departmentId, bool excludeInternal, bool crossBranches)
        {
            // This runs before the permission check, so a non-main-department user asking for
            // crossBranches gets Forbidden even if the permission would pass.
            if (crossBranches && !CurrentUser.IsMainDepartment)
                return Response<List<TrialBalanceModel>>.Fail(ResponseState.Forbidden, Messages.CrossDepartmentOperationNotAllowed);

            if (!await _validation.IsCorrectAsync(EnumPermission.ViewIncomeStatment))
                return _validation.Response!;

            var incomeStatement = await UnitOfWork.AccountsTrees.GetIncomeStatementAsync(departmentId, excludeInternal, crossBranches);

            // Product accounts use the same department, internal and branch filters as the
            // income-statement rows.
            var products = await UnitOfWork.AccountsTrees.GetProductAccountsAsync(departmentId, excludeInternal, crossBranches);
            foreach (var item in products)
            {
                // Inside this branch, account "502" has its sign flipped, and the one-digit root
                // row is then reset to the sum of every row with a longer number. For example,
                // with root "5", "501" at 300 and "502" at 200, "502" becomes -200 and the root
                // becomes 100.
                if (item.Number == "502")
                {
                    item.Balance *= -1;

                    products.Where(p => p.Number.Length == 1).FirstOrDefault().Balance = products.Where(p => p.Number.Length > 1).Sum(p => p.Balance);
                }
            }

            // The product rows are appended after the income-statement rows.
            incomeStatement.AddRange(products);

            return Response<List<TrialBalanceModel>>.Success(incomeStatement);

        }

        public async Task<Response<bool>> SaveProfitAsync(decimal profit, Guid _userId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewIncomeStatment))
                return _validation.Response!;

            var profitAccount = await UnitOfWork.Accounts.GetByNumberAsync("20300001")!;
            var user = await UnitOfWork.Users.FindAsync(_userId);

            // With zero profit no entry is written, but CompleteAsync still runs and success is
            // returned.
            if (profit != 0)
            {
                #region Save The Profit
                // A positive profit is posted as a debit and a loss as a credit, both with the
                // absolute value. For example, 500 is a debit of 500, and -500 is a credit of 500.
                CalculateBalanceModel parameters = new()
                {
                    AccountId = profitAccount!.Id,
                    ProcessType = profit > 0 ? AccountNature.Debtor : AccountNature.Creditor,
                    Value = Math.Abs(profit)
                };

                // The running balance is calculated before the detail is added and is stored on
                // the detail itself.
                var profitAccountNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(parameters);

                // The account's wallet is resolved or created first so that its id can be attached
                // to the detail.
                var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(profitAccount);

                // A loss is credited as a positive amount. For example, profit -500 gives
                // credit 500 and debit 0.
                var detail = new Core.Entities.AccountingComponent.BonodAccount.AccountDetail(
                    number: await UnitOfWork.AccountDetails.GetMaxNumber(profitAccount.Id),
                    creditor: profit < 0 ? -profit : 0,
                    debtor: profit > 0 ? profit : 0,
                    note: Messages.TotalProfit,
                    operationType: OperationType.PrepareIncomeStatement,
                    operationNumber: -1,
                    balance: profitAccountNewBalance,
                    account: profitAccount,
                    user: user!,
                    operationDate: DateTime.Now,
                    departmentId: CurrentUser.CurrentBranchId!.Value);

                detail.SetWalletId(wallet.Id);

                // This is a fallback that assigns the current branch only when the detail ended up
                // without a department.
                if (!detail.DepartmentId.HasValue && CurrentUser.CurrentBranchId.HasValue)
                    detail.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

                await UnitOfWork.AccountDetails.AddAsync(detail);

                // Publishing happens only when event sourcing is enabled, and it runs before the
                // commit below.
                if (UnitOfWork.IsEventSourcingEnabled)
                    await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);

            }
            #endregion

            // This single commit persists the new detail along with any other changes staged on
            // UnitOfWork.
            await UnitOfWork.CompleteAsync();

            return Response<bool>.Success(true, Messages.SuccessComplete);
        }

        public async Task<Response<IEnumerable<InventoriesPriceModel>>> CalculateCurrentInventoriesPrice(CalculationType calculationType)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewIncomeStatment))
                return _validation.Response!;

            var lastPeriodProducts = await UnitOfWork.Accounts.GetByNumberAsync("50200001");
            var lastPeriodProductsBalance = await UnitOfWork.AccountDetails.GetBalanceByAccountIdAsync(lastPeriodProducts.Id);
            // Only a balance above zero blocks the calculation, and the message is followed by
            // that balance. For example, a balance of 1500 gives the message text plus "1500". A
            // zero or negative balance lets the calculation proceed.
            if (lastPeriodProductsBalance > 0)
            {
                return Response<IEnumerable<InventoriesPriceModel>>.Fail(
                    state: ResponseState.BadRequest,
                    message: Messages.lastPeriodProductsIsCalculated + lastPeriodProductsBalance.ToString());
            }

            return Response<IEnumerable<InventoriesPriceModel>>.Success(await UnitOfWork.InventoryDetails.CalculateInventoriesPrice(calculationType));
        }

        /// <summary>
        /// itemsPrice is used as given for the credit and is not derived from items, so the caller
        /// must keep the two consistent.
        /// </summary>
        public async Task<Response<bool>> SaveEndingInventoryAsync(IEnumerable<InventoriesPriceModel> items, decimal itemsPrice, Guid _userId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.ViewIncomeStatment))
                return _validation.Response!;

            var user = await UnitOfWork.Users.FindAsync(_userId);

            //update purchase price for all related products
            foreach (var item in items)
            {

                var productInventories = await UnitOfWork.InventoryDetails.GetByItemIdWithoutExpireDate(item.ProductId);
                foreach (var inventory in productInventories)
                {
                    // Every inventory record returned for the product gets the same PicesPrice.
                    inventory.UpdatePurchasePrice(item.PicesPrice);
                }

            }
            var lastPeriodProducts = await UnitOfWork.Accounts.GetByNumberAsync("50200001");
            // The ending-inventory value is always posted as a credit to account "50200001".
            CalculateBalanceModel parameters = new()
            {
                AccountId = lastPeriodProducts.Id,
                ProcessType = AccountNature.Creditor,
                Value = itemsPrice
            };
            var periodProductsNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(parameters);

            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(lastPeriodProducts);

            var detail = new Core.Entities.AccountingComponent.BonodAccount.AccountDetail(
                number: await UnitOfWork.AccountDetails.GetMaxNumber(lastPeriodProducts.Id),
                creditor: itemsPrice,
                debtor: 0,
                note: Messages.TotalItemsPrice,
                operationType: OperationType.PrepareIncomeStatement,
                operationNumber: -1,
                balance: periodProductsNewBalance,
                account: lastPeriodProducts,
                user: user!,
                operationDate: DateTime.Now,
                departmentId: CurrentUser.CurrentBranchId!.Value);

            detail.SetWalletId(wallet.Id);

            if (!detail.DepartmentId.HasValue && CurrentUser.CurrentBranchId.HasValue)
                detail.SetDepartmentId(CurrentUser.CurrentBranchId.Value);

            await UnitOfWork.AccountDetails.AddAsync(detail);

            if (UnitOfWork.IsEventSourcingEnabled)
                await Dtos.Send.Wallets.V1.WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);

            // The price updates and the new account detail are committed together in this one
            // call.
            await UnitOfWork.CompleteAsync();

            return Response<bool>.Success(true, Messages.SuccessComplete);
        }
    }
}
