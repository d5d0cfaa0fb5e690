/*
 * Declares account-detail queries: running and foreign-wallet balances, per-account listings,
 * latest operations, monthly reports and highest-number lookups. Several members have an
 * across-branches twin that also takes a departmentId. Types named OutputModel and FilterModel
 * exist in both the detail-model and account-report namespaces, so the signatures qualify them.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using OutputModel = IxdaLor.ERP.Core.Models.AccountReports.OutputModel;
using IxdaLor.ERP.Core.Models.AccountReports;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
namespace IxdaLor.ERP.Application.IRepositories.AccountingRepositories;

public interface IAccountDetailRepository : IRepository<AccountDetail>
{
    Task<decimal> CalculateNewBalance(CalculateBalanceModel model);
    Task<decimal> GetBalanceByAccountIdAsync(Guid accountId);
    Task<decimal> GetForeignBalanceByWalletIdAsync(Guid walletId);
    Task<decimal> CalculateNewForeignBalanceByWallet(Guid walletId, AccountNature processType, decimal foreignValue);
    /// <summary>
    /// Fully qualified because the OutputModel alias above resolves to the account-report type,
    /// which GetAccountMonthlyReportsAsync returns.
    /// </summary>
    Task<IEnumerable<IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels.OutputModel>> GetAccountDetailsByAccountId(Guid id, Core.Models.AccountingModels.AccountDetailModels.FilterModel model);
    Task<List<Core.Models.AccountingModels.AccountTreeReport.RecentOperationModel>> GetLatestOperationsAsync(int count, Guid? departmentId);
    Task<ICollection<AccountDetail>> GetAccountDetailsByAccountIdAndDate(Guid id, Core.Models.AccountingModels.AccountDetailModels.FilterModel model);
    /// <summary>
    /// Matches one detail line by account, operation type, operation number and date, and returns
    /// null when no line matches.
    /// </summary>
    Task<AccountDetail?> GetSpecificAccountDetailAsync(Guid accountId, OperationType operationType, int OperationNumber, DateTime date);
    Task<bool> HasAccountDetails(Guid accountId);
    Task<bool> HasStartedBalanceAsync(Guid accountId);
    /// <summary>
    /// This FilterModel is the account-report one, not the detail FilterModel that the listing
    /// methods take.
    /// </summary>
    Task<OutputModel> GetAccountMonthlyReportsAsync(Core.Models.AccountReports.FilterModel model);
    Task<int> GetMaxNumber(Guid accountId);
    Task<int> GetMaxNumberAcrossBranchesAsync(Guid accountId, Guid departmentId);
    Task<decimal> CalculateNewBalanceAcrossBranchesAsync(CalculateBalanceModel model, Guid departmentId);
    /// <summary>
    /// Opening balance (debit - credit) of an account within one branch up to and
    /// including the date before startDate, scoped strictly by DepartmentId
    /// (no is_global override) so a branch only counts its own standalone history.
    /// </summary>
    Task<decimal> CalculateBalanceForBranchInRangeAsync(Guid accountId, Guid departmentId, DateTime startDate, DateTime endDate);
}
