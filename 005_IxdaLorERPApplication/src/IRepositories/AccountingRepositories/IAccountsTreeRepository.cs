using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.AccountingRepositories
{
    /// <summary>
    /// Repository contract for the chart of accounts, adding tree navigation, numbering and balance
    /// queries on top of the base repository.
    /// </summary>
    public interface IAccountsTreeRepository : IRepository<AccountsTree>
    {
        /// <summary>
        /// Returns the highest number used so far under the given parent, so a caller can number
        /// the next child account.
        /// </summary>
        Task<int> GetLastNumberByParenId(Guid Id);
        Task<List<AccountsTree>> GetAccountsTreeAsync();
        /// <summary>
        /// Each key is an account and its value holds that account's direct children.
        /// </summary>
        Task<Dictionary<AccountsTree, List<AccountsTree>>> GetAllAsTreeStructure();
        Task<List<AccountsTree>> GetAllAsTreeStructureList();
        /// <summary>
        /// Returns the numbers of the child accounts under the given parent account.
        /// </summary>
        Task<ICollection<string>> GetParentChilderensNumbers(Guid id);
        /// <summary>
        /// Accounts are looked up by their number string here, not by Id.
        /// </summary>
        Task<AccountsTree> GetByNumberAsync(string number);

        /// <summary> Gets all account numbers for a parent account (recursive) where IsGroup is false</summary>
        Task<int> GetChildAccountNumbersAsync(Guid id);

        /// <summary> Gets all the balance on trialBalance (note that this will include all branches) </summary>
        Task<IEnumerable<TrialBalanceModel>> GetTrialBalanceAsync();

        /// <summary> Gets all the balance on trialBalance for a department </summary>
        Task<IEnumerable<TrialBalanceModel>> GetTrialBalanceAsync(Guid? departmentId);

        /// <summary>
        /// Gets all the balance on trialBalance for a department.
        /// When excludeInternal is true, virtual children (supplier / customer /
        /// internal branch) only contribute when their own DepartmentId == departmentId —
        /// inherited virtual rows from another branch are hidden as if they don't exist.
        /// Use this for per-branch screens (Account Tree, statement of account per branch).
        ///
        /// Pass crossBranches = true to drop the department filter entirely and return
        /// the FULL aggregated view across every branch in one statement. Only safe for
        /// callers that already have the user's full branch list (e.g. Account Tree screen
        /// loaded with the "All Branches" checkbox on); the IgnoreQueryFilters scope is
        /// enforced at the EF tree-builder level. The parameter default-values to false
        /// so every other caller continues to behave exactly as before.
        /// </summary>
        Task<IEnumerable<TrialBalanceModel>> GetTrialBalanceAsync(Guid? departmentId, bool excludeInternal, bool crossBranches = false);

        /// <summary> Gets all the balance on trialBalance with predicate (note that this will include all branches) </summary>
        Task<IEnumerable<TrialBalanceModel>> GetThirdLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate);

        /// <summary> Gets all the balance on trialBalance with predicate for a speciefic department</summary>
        Task<IEnumerable<TrialBalanceModel>> GetThirdLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId);

        /// <summary>
        /// Overload that pushes the same excludeInternal logic down to 3RD LEVEL only.
        /// Generation level is taken from the predicate (e.g. t.LevelId == Level3),
        /// so a "ThirdLevel" call still only ever materialises rows with LevelId == 3 —
        /// no row is created at any other level. crossBranches = true drops the department
        /// filter (all branches).
        /// </summary>
        Task<IEnumerable<TrialBalanceModel>> GetThirdLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId, bool excludeInternal, bool crossBranches = false);

        /// <summary> Gets all the balance on trialBalance with predicate (note that this will include all branches) </summary>
        Task<IEnumerable<TrialBalanceModel>> GetSecondLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate);

        /// <summary> Gets all the balance on trialBalance with predicate for a speciefic department</summary>
        Task<IEnumerable<TrialBalanceModel>> GetSecondLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId);

        /// <summary> Level-aware overload — see GetThirdLevelBalanceAsync for the
        /// semantics. Excludes virtual children (suppliers/customers/internal branches
        /// of other departments) at the 2nd-level parent. crossBranches = true drops
        /// the department filter for an all-branches aggregated view. </summary>
        Task<IEnumerable<TrialBalanceModel>> GetSecondLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId, bool excludeInternal, bool crossBranches = false);

        /// <summary> Gets all the balance on trialBalance with predicate (note that this will include all branches) </summary>
        Task<IEnumerable<TrialBalanceModel>> GetFirstLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate);

        /// <summary> Gets all the balance on trialBalance with predicate for a speciefic department</summary>
        Task<IEnumerable<TrialBalanceModel>> GetFirstLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId);

        /// <summary> Level-aware overload — see GetThirdLevelBalanceAsync for the
        /// semantics. Excludes virtual children at the 1st-level parent only, so 4th/5th
        /// rows are unaffected. crossBranches drops the department filter. </summary>
        Task<IEnumerable<TrialBalanceModel>> GetFirstLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId, bool excludeInternal, bool crossBranches = false);

        /// <summary> Gets income statement for all branches</summary>
        Task<List<TrialBalanceModel>> GetIncomeStatementAsync();

        /// <summary> Gets income statement for a speciefic department</summary>
        Task<List<TrialBalanceModel>> GetIncomeStatementAsync(Guid? departmentId);

        /// <summary> Gets income statement for a speciefic department with exclude option </summary>
        Task<List<TrialBalanceModel>> GetIncomeStatementAsync(Guid? departmentId, bool excludeInternal, bool crossBranches = false);

        /// <summary> Gets product accounts for all branches</summary>
        Task<List<TrialBalanceModel>> GetProductAccountsAsync();

        /// <summary> Gets product accounts for a speciefic department</summary>
        Task<List<TrialBalanceModel>> GetProductAccountsAsync(Guid? departmentId);

        /// <summary> Gets product accounts for a speciefic department with exclude option </summary>
        Task<List<TrialBalanceModel>> GetProductAccountsAsync(Guid? departmentId, bool excludeInternal, bool crossBranches = false);

        /// <summary>
        /// Name check for create flows; the overload that takes an Id is meant for updates, where
        /// the record's own name must not count as a clash.
        /// </summary>
        Task<bool> IsExist(string name);
        Task<bool> IsExist(Guid id, string name);
        /// <summary>
        /// Checks for child accounts in the tree; HasAccounts below is a separate check and takes
        /// the same Id.
        /// </summary>
        Task<bool> HasChilderens(Guid id);
        Task<bool> HasAccounts(Guid id);
    }
}
