/*
 * Reads and checks nodes of the accounts tree through EF Core and computes their balances for
 * reports. Each balance method picks a set of tree nodes, orders them by number and projects each
 * one into a TrialBalanceModel. Its Balance is a database-side sum over AccountDetails rows whose
 * account or account-tree number starts with the node's number. Shorter overloads chain down with
 * no department and no internal elimination. Two builders turn the flat list of nodes into a
 * nested structure, keeping their output in instance fields that each public entry point clears
 * first.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.AccountingRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Infrastructure.Persistence.Repositories;
using System.Linq.Expressions;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountingRepositories
{
    public partial class AccountsTreeRepository : Repository<AccountsTree>,
        IAccountsTreeRepository
    {
        /// <summary>
        /// Same context passed to the base repository, kept here for queries on AccountsTrees,
        /// Accounts and AccountDetails.
        /// </summary>
        private readonly ERPDbContext _context;

        public AccountsTreeRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public override Task<AccountsTree?> FindAsync(Guid id, bool includeRelated = false)
        {
            // With includeRelated, the node is loaded with four levels of ancestors (parent,
            // grandparent and two more) in one query, and a missing id yields null; otherwise the
            // base lookup is used unchanged.
            if(!includeRelated)
                return base.FindAsync(id, includeRelated);

            return _context.AccountsTrees
                                        .Include(a => a.Parent)
                                            .ThenInclude(parent => parent!.Parent)
                                                .ThenInclude(parent => parent!.Parent)
                                                    .ThenInclude(parent => parent!.Parent)
                                      .Where(a => a.Id == id)
                                      .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Output of BuildTreeAsync, shared across its recursive calls: each root node is a key,
        /// and its list holds the second-level nodes under it. The dictionary returned to callers
        /// is this same instance.
        /// </summary>
        private Dictionary<AccountsTree, List<AccountsTree>> results = new Dictionary<AccountsTree, List<AccountsTree>>();

        public async Task<int> GetLastNumberByParenId(Guid id)
        {
            // Loads the node with a synchronous query run on the thread pool and returns the size
            // of its Childerens collection; if no node has this id, the null-forgiving dereference
            // throws NullReferenceException.
            return await Task.Run(() => _context.AccountsTrees.Where(a => a.Id == id).FirstOrDefault()!.Childerens.Count);
        }

        public async Task<ICollection<string>> GetParentChilderensNumbers(Guid id)
        {
            // Numbers of the direct children are compared as text, so "10" sorts before "9"; an
            // unknown id or a leaf gives an empty list.
            return await _context.AccountsTrees.Where(a => a.ParentId == id)
                                         .Select(a => a.Number)
                                         .OrderBy(number => number)
                                         .ToListAsync();
        }

        public async Task<Dictionary<AccountsTree, List<AccountsTree>>> GetAllAsTreeStructure()
        {
            // results is an instance field, so without clearing, nodes from an earlier call on the
            // same repository would stay in the dictionary.
            results.Clear();

            // Every node is loaded with its direct children, and BuildTreeAsync then works only on
            // this in-memory list.
            var trees = _context.AccountsTrees
                        .Include(a => a.Childerens)
                        .ToList();

            return await BuildTreeAsync(trees);
        }

        /// <summary>
        /// Output of BuildTreeListAsync, shared across its recursive calls; roots are added to it
        /// directly, and children of roots are attached to a root's Childerens.
        /// </summary>
        private List<AccountsTree> _accountsTrees = new List<AccountsTree>();
        public async Task<List<AccountsTree>> GetAllAsTreeStructureList()
        {
            // Cleared for the same reason as results before each build.
            _accountsTrees.Clear();
            var trees = _context.AccountsTrees
                        .Include(a => a.Childerens)
                        .ToList();

            return await BuildTreeListAsync(trees);
        }

        private Task<List<AccountsTree>> BuildTreeListAsync(
            IEnumerable<AccountsTree> accountsTrees,
            Guid? parentId = null)
        {
            // The first call passes a null parentId and so selects the roots; later calls pass a
            // root's Id to reach its children, each group sorted by Number.
            var accounts = accountsTrees.Where(a => a.ParentId == parentId)
                              .OrderBy(a => a.Number);

            if (accounts.Any())
            {
                foreach (var account in accounts)
                {
                    // A node with no Parent is treated as a root: it is added once and the method
                    // recurses into its children. Recursion continues only from roots, so one
                    // top-level call reaches the roots and their direct children.
                    if (account.Parent == null)
                    {
                        if (!_accountsTrees.Contains(account))
                        {
                            _accountsTrees.Add(account);
                        }

                        // The returned task is not awaited, but the method runs synchronously and
                        // ends with Task.FromResult, so the recursive work is already done when
                        // the call returns.
                        BuildTreeListAsync(accountsTrees, account.Id);
                    }
                    else
                    {
                        // The parent is looked up by Id among the roots already in the list; if it
                        // is not there, FirstOrDefault returns null and the dereference throws.
                        _accountsTrees.Where(a => a.Id == account.Parent.Id).FirstOrDefault()!.Childerens.Add(account);
                    }
                }
            }

            // Returns the shared field itself, not a copy.
            return Task.FromResult(_accountsTrees);
        }

        public async Task<List<AccountsTree>> GetAccountsTreeAsync()
        {
            // Flat list of every node with its direct children loaded; no nesting or ordering is
            // applied.
            return await _context.AccountsTrees
                          .Include(a => a.Childerens)
                          .ToListAsync();
        }

        private Task<Dictionary<AccountsTree, List<AccountsTree>>> BuildTreeAsync(
            IEnumerable<AccountsTree> accountsTrees,
            Guid? parentId = null)
        {
            var accounts = accountsTrees.Where(a => a.ParentId == parentId)
                              .OrderBy(a => a.Number);

            if (accounts.Any())
            {
                foreach (var account in accounts)
                {
                    if (account.Parent == null)
                    {
                        // ContainsKey keeps a root from being added twice; the root must become a
                        // key before its children are visited, because the branch below indexes
                        // results by the parent.
                        if (!results.ContainsKey(account))
                        {
                            results.Add(account, new List<AccountsTree>());
                        }

                        BuildTreeAsync(accountsTrees, account.Id);
                    }
                    else
                    {
                        var parentAccount = account.Parent;
                        // A second-level node goes straight into its root's list. Any other node
                        // is placed under its parent, found by Id inside the grandparent's list,
                        // so the grandparent must be a key and the parent must already be in that
                        // list, or the indexer or the dereference throws.
                        if (account.Level == AccountsTreeLevel.SecondLevel)
                        {
                            results[parentAccount].Add(account);
                        }
                        else
                        {
                            results[parentAccount.Parent!]
                                           .Where(a => a.Id == parentAccount.Id)
                                           .FirstOrDefault()!.Childerens.Add(account);
                        }
                    }
                }
            }

            return Task.FromResult(results);
        }

        public Task<AccountsTree?> GetByNumberAsync(string number)
        {
            // Exact match on Number; null when no node has it.
            return _context.AccountsTrees
                           .Where(a => a.Number == number)
                           .FirstOrDefaultAsync();
        }

        public async Task<int> GetChildAccountNumbersAsync(Guid id)
        {
            // Counts ledger accounts linked to this tree node through AccountsTreeId, not child
            // tree nodes; an unknown id gives 0.
            return await _context.Accounts
                           .Where(a => a.AccountsTreeId == id).CountAsync();
        }

        /// <summary>
        /// Shorter overloads pass no department and excludeInternal false, and crossBranches keeps
        /// its default of false.
        /// </summary>
        public Task<IEnumerable<TrialBalanceModel>> GetTrialBalanceAsync()
            => GetTrialBalanceAsync(null);

        public Task<IEnumerable<TrialBalanceModel>> GetTrialBalanceAsync(Guid? departmentId)
            => GetTrialBalanceAsync(departmentId, excludeInternal: false);

        public async Task<IEnumerable<TrialBalanceModel>> GetTrialBalanceAsync(Guid? departmentId, bool excludeInternal, bool crossBranches = false)
        {
            // With crossBranches, IgnoreQueryFilters drops the global query filters configured for
            // AccountDetails, so rows they would hide are summed too.
            var details = crossBranches
                ? _context.AccountDetails.IgnoreQueryFilters()
                : _context.AccountDetails;
            // Built once and applied inside each node's subquery; it filters nothing when
            // excludeInternal is false.
            var elim = BuildInternalEliminationPredicate(excludeInternal);
            // Every node gets a row, even one with no entries. Entries match by prefix on the
            // ledger account's own Number: node "12" sums entries on accounts "1201" and "1202".
            // Each entry adds Debtor minus the absolute Creditor, so debtor 500 with creditor 200,
            // stored as 200 or -200, adds 300.
            return await _context.AccountsTrees
                                 .OrderBy(at => at.Number)
                                 .Select(at => new TrialBalanceModel
                                 {
                                     Name = at.Name + " | " + at.Number,
                                     Number = at.Number,
                                     Balance = details.Where(ad => ad.Account.Number.StartsWith(at.Number))
                                                      .Where(ad => departmentId == null || ad.DepartmentId == departmentId)
                                                      .Where(elim)
                                                      .Sum(ad => ad.Debtor - Math.Abs(ad.Creditor))
                                 })
                                 .ToListAsync();
        }

        public Task<IEnumerable<TrialBalanceModel>> GetThirdLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate)
            => GetThirdLevelBalanceAsync(predicate, null);

        public Task<IEnumerable<TrialBalanceModel>> GetThirdLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId)
            => GetThirdLevelBalanceAsync(predicate, departmentId, excludeInternal: false);

        public async Task<IEnumerable<TrialBalanceModel>> GetThirdLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId, bool excludeInternal, bool crossBranches = false)
        {
            var details = crossBranches
                ? _context.AccountDetails.IgnoreQueryFilters()
                : _context.AccountDetails;
            var elim = BuildInternalEliminationPredicate(excludeInternal);
            // Same projection as the trial balance, but nodes come from the caller's predicate.
            // Entries are matched by the number of the tree node their account belongs to, not by
            // the account's own number. The second- and first-level methods have the same body, so
            // the level comes only from the predicate.
            return await _context.AccountsTrees
                                 .Where(predicate)
                                 .OrderBy(at => at.Number)
                                 .Select(at => new TrialBalanceModel
                                 {
                                     Name = at.Name + " | " + at.Number,
                                     Number = at.Number,
                                     Balance = details.Where(ad => ad.Account.AccountsTree!.Number.StartsWith(at.Number))
                                                      .Where(ad => departmentId == null || ad.DepartmentId == departmentId)
                                                      .Where(elim)
                                                      .Sum(ad => ad.Debtor - Math.Abs(ad.Creditor))
                                 })
                                 .ToListAsync();
        }

        public Task<IEnumerable<TrialBalanceModel>> GetSecondLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate)
            => GetSecondLevelBalanceAsync(predicate, null);

        public Task<IEnumerable<TrialBalanceModel>> GetSecondLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId)
            => GetSecondLevelBalanceAsync(predicate, departmentId, excludeInternal: false);

        public async Task<IEnumerable<TrialBalanceModel>> GetSecondLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId, bool excludeInternal, bool crossBranches = false)
        {
            var details = crossBranches
                ? _context.AccountDetails.IgnoreQueryFilters()
                : _context.AccountDetails;
            var elim = BuildInternalEliminationPredicate(excludeInternal);
            // Identical to the third-level query; the predicate alone chooses which nodes appear.
            return await _context.AccountsTrees
                                 .Where(predicate)
                                 .OrderBy(at => at.Number)
                                 .Select(at => new TrialBalanceModel
                                 {
                                     Name = at.Name + " | " + at.Number,
                                     Number = at.Number,
                                     Balance = details.Where(ad => ad.Account.AccountsTree!.Number.StartsWith(at.Number))
                                                      .Where(ad => departmentId == null || ad.DepartmentId == departmentId)
                                                      .Where(elim)
                                                      .Sum(ad => ad.Debtor - Math.Abs(ad.Creditor))
                                 })
                                 .ToListAsync();
        }

        public Task<IEnumerable<TrialBalanceModel>> GetFirstLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate)
            => GetFirstLevelBalanceAsync(predicate, null);

        public Task<IEnumerable<TrialBalanceModel>> GetFirstLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId)
            => GetFirstLevelBalanceAsync(predicate, departmentId, excludeInternal: false);

        public async Task<IEnumerable<TrialBalanceModel>> GetFirstLevelBalanceAsync(Expression<Func<AccountsTree, bool>> predicate, Guid? departmentId, bool excludeInternal, bool crossBranches = false)
        {
            var details = crossBranches
                ? _context.AccountDetails.IgnoreQueryFilters()
                : _context.AccountDetails;
            var elim = BuildInternalEliminationPredicate(excludeInternal);
            // Same query again, with the first-level nodes chosen by the caller's predicate.
            return await _context.AccountsTrees
                                 .Where(predicate)
                                 .OrderBy(at => at.Number)
                                 .Select(at => new TrialBalanceModel
                                 {
                                     Name = at.Name + " | " + at.Number,
                                     Number = at.Number,
                                     Balance = details.Where(ad => ad.Account.AccountsTree!.Number.StartsWith(at.Number))
                                                      .Where(ad => departmentId == null || ad.DepartmentId == departmentId)
                                                      .Where(elim)
                                                      .Sum(ad => ad.Debtor - Math.Abs(ad.Creditor))
                                 })
                                 .ToListAsync();
        }

        public Task<List<TrialBalanceModel>> GetIncomeStatementAsync()
            => GetIncomeStatementAsync(null);

        public Task<List<TrialBalanceModel>> GetIncomeStatementAsync(Guid? departmentId)
            => GetIncomeStatementAsync(departmentId, excludeInternal: false);

        public async Task<List<TrialBalanceModel>> GetIncomeStatementAsync(Guid? departmentId, bool excludeInternal, bool crossBranches = false)
        {
            var details = crossBranches
                ? _context.AccountDetails.IgnoreQueryFilters()
                : _context.AccountDetails;
            var elim = BuildInternalEliminationPredicate(excludeInternal);
            // Only nodes under the revenue or expense prefixes are kept. Balance is the absolute
            // net, so a revenue node netting -800 shows 800. After Math.Abs, only a zero net fails
            // the final > 0 test, so the final Where drops exactly those nodes.
            return await _context.AccountsTrees
                                 .Where(a => a.Number.StartsWith(AccountTreeNumbers.Revenues) || a.Number.StartsWith(AccountTreeNumbers.Expenses))
                                 .OrderBy(at => at.Number)
                                 .Select(at => new TrialBalanceModel
                                 {
                                     Name = at.Name + " | " + at.Number,
                                     Number = at.Number,
                                     Balance = Math.Abs(
                                 details
                                     .Where(ad => ad.Account.AccountsTree!.Number.StartsWith(at.Number))
                                     .Where(ad => departmentId == null || ad.DepartmentId == departmentId)
                                     .Where(elim)
                                     .Sum(ad => ad.Debtor - Math.Abs(ad.Creditor)))
                                 })
                                 .Where(a => a.Balance > 0)
                                 .ToListAsync();
        }

        public async Task<List<TrialBalanceModel>> GetProductAccountsAsync()
            => await GetProductAccountsAsync(null);

        public async Task<List<TrialBalanceModel>> GetProductAccountsAsync(Guid? departmentId)
            => await GetProductAccountsAsync(departmentId, excludeInternal: false);

        public async Task<List<TrialBalanceModel>> GetProductAccountsAsync(Guid? departmentId, bool excludeInternal, bool crossBranches = false)
        {
            var details = crossBranches
                ? _context.AccountDetails.IgnoreQueryFilters()
                : _context.AccountDetails;
            var elim = BuildInternalEliminationPredicate(excludeInternal);
            // Same as the income statement but limited to nodes under the Productos prefix; nodes
            // with a zero net are dropped.
            return await _context.AccountsTrees
                                 .Where(a => a.Number.StartsWith(AccountTreeNumbers.Productos))
                                 .OrderBy(at => at.Number)
                                 .Select(at => new TrialBalanceModel
                                 {
                                     Name = at.Name + " | " + at.Number,
                                     Number = at.Number,
                                     Balance = Math.Abs(
                                 details
                                     .Where(ad => ad.Account.AccountsTree!.Number.StartsWith(at.Number))
                                     .Where(ad => departmentId == null || ad.DepartmentId == departmentId)
                                     .Where(elim)
                                     .Sum(ad => ad.Debtor - Math.Abs(ad.Creditor)))
                                 })
                                 .Where(a => a.Balance > 0)
                                 .ToListAsync();
        }


        public async Task<bool> IsExist(string name)
        {
            // Exact name comparison, whose case handling follows the database collation, unlike
            // the overload below.
            return await _context.AccountsTrees.AnyAsync(a => a.Name == name);
        }

        public async Task<bool> IsExist(Guid id, string name)
        {
            // Case-insensitive through ToLower on both sides; the record with the given id is
            // excluded, so a node is not counted as a duplicate of itself.
            return await _context.AccountsTrees.AnyAsync(a => a.Id != id && a.Name.ToLower() == name.ToLower());
        }

        public async Task<bool> HasChilderens(Guid id)
        {
            // True when any node names this id as its ParentId; only direct children count.
            return await _context.AccountsTrees
                           .AnyAsync(a => a.ParentId == id);
        }

        public async Task<bool> HasAccounts(Guid id)
        {
            // False both when the node has no linked accounts and when no node has this id.
            return await _context.AccountsTrees
                                 .Where(at => at.Id == id)
                                 .AnyAsync(at => at.Accounts.Any());
        }

        /// <summary>
        /// With excludeInternal, the virtual children (supplier, customer and inter-branch
        /// accounts) count only on entries of their own department, so rows inherited from another
        /// branch drop out; every other account always counts.
        /// </summary>
        private static Expression<Func<AccountDetail, bool>> BuildInternalEliminationPredicate(bool excludeInternal)
        {
            // An always-true expression lets every caller apply Where(elim) the same way in both
            // modes.
            if (!excludeInternal)
                return ad => true;

            // Example: an entry from department B on a Customer account whose DepartmentId is A is
            // excluded, while an entry from department B on any other account type is kept. It is
            // returned as an expression so EF Core can translate it inside each balance subquery.
            return ad => (ad.Account.Type != AccountType.SupplierCompany
                          && ad.Account.Type != AccountType.Customer
                          && ad.Account.Type != AccountType.InterBranch)
                         || ad.Account.DepartmentId == ad.DepartmentId;
        }
    }
}
