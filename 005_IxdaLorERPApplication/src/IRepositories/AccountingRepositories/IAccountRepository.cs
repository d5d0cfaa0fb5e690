using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountingModels.WalletModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;
using AccountTreeReport = IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;
namespace IxdaLor.ERP.Application.IRepositories.AccountingRepositories;

/// <summary>
/// Account store, with wallet, balance and branch-aware lookups.
/// </summary>
public interface IAccountRepository : IRepository<Account>
{
    Task<Account?> FindWithWalletsAsync(Guid id);
    /// <summary>
    /// An optional predicate narrows the accounts after they are matched by name.
    /// </summary>
    Task<ICollection<Account>> GetPurchaseAccounts(string accuontName, Expression<Func<Account, bool>>? predicate = null);
    Task<IEnumerable<TResult>> GetAccountsAsync<TResult>(string searchName,Expression<Func<Account, TResult>> target, Expression<Func<Account, bool>> predicate);
    Task<Account?> GetByNumberAsync(string number);
    Task<TResult?> GetByNumberAsync<TResult>(string number, Expression<Func<Account, TResult>> target);
    Task<PaginationModel<TResult>> SearchAsync<TResult>(Guid accountTreeId, Core.Models.AccountingModels.AccountModels.FilterModel model, Expression<Func<Account, TResult>> target);
    Task<PaginationModel<TResult>> SearchAsync<TResult>(string accountTreeNumber, Core.Models.AccountingModels.AccountModels.FilterModel model, Expression<Func<Account, TResult>> target);
    Task<PaginationModel<AccountTreeReport.AccountOutputModel>> SearchAsync(AccountTreeReport.AccountFilterModel model);
    /// <summary>
    /// Takes the aggregate ids that already have events and returns the accounts that are not among
    /// them.
    /// </summary>
    Task<List<Account>> GetAccountsNotInEventStoreAsync(
        System.Collections.Generic.HashSet<Guid> aggregateIdsWithEvents);
    /// <summary>
    /// Name checks: one overload matches name and type together, another name only, and the id
    /// overload leaves out the account being edited.
    /// </summary>
    Task<bool> IsExist(string name, IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType type);
    Task<bool> IsExist(string name);
    Task<bool> IsExist(Guid accountId, string name);
    /// <summary>
    /// Balance of one account; GetWalletBalanceAsync gives the balance of a single wallet.
    /// </summary>
    Task<decimal> GetAccountBalanceAsync(Guid key);
    Task<decimal> GetWalletBalanceAsync(Guid walletId);
    Task<IReadOnlyList<WalletOptionModel>> GetAccountWalletsAsync(Guid accountId);
    /// <summary>
    /// Retrieves an account by id without the branch filter applied,
    /// so accounts such as treasury are resolved across all branches.
    /// </summary>
    Task<Account?> FindAcrossBranchesAsync(Guid accountId);
    /// <summary>
    /// Retrieves the default treasury account (HasPratical, not deleted) for a branch,
    /// bypassing the branch filter so treasuries are resolved across all branches.
    /// </summary>
    Task<Account?> FindDefaultTreasuryAsync(Guid departmentId);
    /// <summary>
    /// Treasury + payment accounts of one branch (1010203 + 101020 subtrees), flat.
    /// </summary>
    Task<List<IxdaLor.ERP.Core.Shared.KeyValuePair>> GetTreasuryAndPaymentAccountsForDepartmentAsync(Guid departmentId);
}
