/*
 * Provides EF Core data access for suppliers. It loads a supplier with its account and place
 * hierarchy, runs paged and filtered searches with a matching count, finds the highest supplier
 * number, checks for duplicates and builds a per-account ledger report. The search and count
 * methods build the same chain of optional Where filters over the Suppliers set, and every
 * supplied criterion must hold. A supplier's place is read as a hierarchy: City is compared to the
 * place's grandparent and Country to its great-grandparent.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using Account = IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class SupplierRepository : Repository<Supplier>, ISupplierRepository
    {
        /// <summary>
        /// Holds the same context instance passed to the base repository, so queries here can reach
        /// the Suppliers and AccountDetails sets directly.
        /// </summary>
        private readonly ERPDbContext _context;

        public SupplierRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        // Override FindAsync to include related entities for Supplier
        public override async Task<Supplier?> FindAsync(Guid id, bool includeRelated = false)
        {
            // Without related data the plain base lookup is enough, and no navigation is loaded.
            if (!includeRelated)
                return await base.FindAsync(id, includeRelated);

            // The three ThenInclude levels load the place, its parent, grandparent and
            // great-grandparent, which is the chain the Country filter walks.
            return await _context.Suppliers
                .Include(s => s.Account)
                .Include(s => s.Place)
                    .ThenInclude(p => p.Parent)
                        .ThenInclude(p => p.Parent)
                            .ThenInclude(p => p.Parent)
                .FirstOrDefaultAsync(s => s.Id == id);
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(Core.Models.Supplier.FilterModel model, System.Linq.Expressions.Expression<Func<Supplier, TResult>> target, bool includeInternalBranches = false)
        {
            // Pages are 1-based: CurrentPage 3 with PageSize 20 gives skip 40, returning rows 41
            // to 60.
            var skip = (model.CurrentPage - 1) * model.PageSize;

            // Ordering by Number before Skip and Take gives each page a fixed, repeatable set of
            // rows.
            var query = _context.Suppliers
                .Include(s => s.Account)
                .Include(s => s.Place)
                    .ThenInclude(p => p.Parent)
                        .ThenInclude(p => p.Parent)
                .OrderBy(i => i.Number)
                .AsQueryable();

            // Suppliers tied to a department through LinkedDepartmentId are left out unless the
            // caller asks for them.
            if (!includeInternalBranches)
                query = query.Where(s => s.LinkedDepartmentId == null);

            // Name is a case-insensitive substring match on the account name, not an exact match.
            if (!string.IsNullOrEmpty(model.Name))
                query = query.Where(i => i.Account.Name.ToLower().Contains(model.Name.ToLower()));

            if (!string.IsNullOrWhiteSpace(model.Search))
            {
                // The term matches either the account name or the supplier number read as text, so
                // "12" matches numbers 12, 112 and 1200.
                var term = model.Search.ToLower();
                query = query.Where(i =>
                    i.Account.Name.ToLower().Contains(term) ||
                    i.Number.ToString().Contains(term));
            }

            // Country.Key is compared to the great-grandparent place id, and City.Key to the
            // grandparent id.
            if (model.Country is not null)
                query = query.Where(i => i.Place.Parent.Parent.Parent.Id == model.Country.Key);

            if (model.City is not null)
                query = query.Where(i => i.Place.Parent.Parent.Id == model.City.Key);

            // A Number of zero or less means no number filter.
            if (model.Number > 0)
                query = query.Where(i => i.Number == model.Number);

            // The projection runs after paging, so only the rows of the requested page are shaped
            // into TResult.
            return await query.Skip(skip).Take(model.PageSize).Select(target).ToListAsync();
        }


        public async Task<IEnumerable<Supplier>> SearchAsync(Core.Models.Supplier.FilterModel model, System.Linq.Expressions.Expression<Func<Supplier, bool>> predicate = null, bool includeInternalBranches = false)
        {
            var skip = (model.CurrentPage - 1) * model.PageSize;

            // A null predicate is replaced by one that is always true, so the caller's extra
            // condition is optional.
            var query = _context.Suppliers
                .Include(s => s.Account)
                .Include(s => s.Place)
                    .ThenInclude(p => p.Parent)
                        .ThenInclude(p => p.Parent)
                            .ThenInclude(p => p.Parent)
                .Where(predicate ?? (p => true))
                .OrderBy(i => i.Number)
                .AsQueryable();

            if (!includeInternalBranches)
                query = query.Where(s => s.LinkedDepartmentId == null);

            if (!string.IsNullOrEmpty(model.Name))
                query = query.Where(i => i.Account.Name.ToLower().Contains(model.Name.ToLower()));

            if (!string.IsNullOrWhiteSpace(model.Search))
            {
                var term = model.Search.ToLower();
                query = query.Where(i =>
                    i.Account.Name.ToLower().Contains(term) ||
                    i.Number.ToString().Contains(term));
            }

            if (model.Country is not null)
                query = query.Where(i => i.Place.Parent.Parent.Parent.Id == model.Country.Key);

            if (model.City is not null)
                query = query.Where(i => i.Place.Parent.Parent.Id == model.City.Key);

            if (model.Number > 0)
                query = query.Where(i => i.Number == model.Number);

            return await query.Skip(skip).Take(model.PageSize).ToListAsync();
        }

        /// <summary>
        /// Callers can add one to the result to get the next free supplier number; with no
        /// suppliers the result is 0.
        /// </summary>
        public async Task<int> GetMaxNumberAsync()
        {
            // MaxAsync throws on an empty set for a non-nullable value, so the empty case is
            // handled before it is called.
            if (_context.Suppliers.Count() > 0)
                return await _context.Suppliers.MaxAsync(s => s.Number);
            else 
                return await Task.FromResult(0);
        }

        public async Task<List<Supplier>> GetAllWithAccountAsync()
        {
            return await _context.Suppliers
                .Include(s => s.Account)
                .ToListAsync();
        }

        // Accepts service‑side predicate; includeInternalBranches separate from model
        public async Task<int> GetCountAsync(Core.Models.Supplier.FilterModel model, System.Linq.Expressions.Expression<Func<Supplier, bool>> predicate = null, bool includeInternalBranches = false)
        {
            // Applies the same filters as the predicate-taking SearchAsync without paging, so it
            // yields the total for that search's pages. Navigation properties used in Where become
            // joins, so no Include is needed.
            var query = _context.Suppliers
                .Where(predicate ?? (s => true))
                .AsQueryable();

            if (!includeInternalBranches)
                query = query.Where(s => s.LinkedDepartmentId == null);

            if (!string.IsNullOrEmpty(model.Name))
                query = query.Where(i => i.Account.Name.ToLower().Contains(model.Name.ToLower()));

            if (!string.IsNullOrWhiteSpace(model.Search))
            {
                var term = model.Search.ToLower();
                query = query.Where(i =>
                    i.Account.Name.ToLower().Contains(term) ||
                    i.Number.ToString().Contains(term));
            }

            if (model.Country is not null)
                query = query.Where(i => i.Place.Parent.Parent.Parent.Id == model.Country.Key);

            if (model.City is not null)
                query = query.Where(i => i.Place.Parent.Parent.Id == model.City.Key);

            if (model.Number > 0)
                query = query.Where(i => i.Number == model.Number);

            return await query.CountAsync();
        }

        public async Task<IEnumerable<Core.Models.Supplier.SupplierReport.OutputModel>> GetAllSupplierTransactionReportAsync(Core.Models.Supplier.SupplierReport.FilterModel model)
        {
            // SupplierId carries the supplier's account, as in GetSupplierLedgerAsync. Entries
            // before StartDate are returned too, so the caller's running balance carries them
            // forward; the end day is included whole.
            var endExclusive = model.EndDate.Date.AddDays(1);

            // Both Remain and ActualValue are Creditor minus Debtor for each entry, so Creditor
            // 500 and Debtor 200 gives 300. Date prefers OperationDate and falls back to the entry
            // date.
            return await _context.AccountDetails.AsNoTracking()
                .Where(ad => ad.AccountId == model.SupplierId && ad.Date < endExclusive)
                .Select(ad => new Core.Models.Supplier.SupplierReport.OutputModel
                {
                    Id = ad.Id,
                    Note = ad.Note,
                    Date = ad.OperationDate ?? ad.Date,
                    EntryDate = ad.Date,
                    OperationType = ad.OperationType,
                    OperationNumber = ad.OperationNumber,
                    Value = ad.Creditor,
                    Paid = ad.Debtor,
                    Remain = ad.Creditor - ad.Debtor,
                    ActualValue = ad.Creditor - ad.Debtor
                }).ToListAsync();
        }



        /// <summary>
        /// Matches the exact account name, and only among non-deleted suppliers whose account type
        /// is SupplierCompany.
        /// </summary>
        public async Task<bool> IsExistAsync(string name)
        {
            return await _context.Suppliers
                .Include(s=>s.Account)
                .AnyAsync(s => !s.IsDeleted
                && s.Account.Type == AccountType.SupplierCompany
                && s.Account.Name == name);
        }

        /// <summary>
        /// A number still held by a deleted supplier does not count as taken.
        /// </summary>
        public async Task<bool> IsExistAsync(int number)
        {
            return await _context.Suppliers
                .AnyAsync(i => !i.IsDeleted && i.Number == number);
        }

        /// <summary>
        /// This edit-time variant skips the supplier with the given id, so a supplier keeping its
        /// own name is not reported as a duplicate.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, string name)
        {
            return await _context.Suppliers
                .Include(s=>s.Account)
                .AnyAsync(s => !s.IsDeleted
                && s.Account.Type == AccountType.SupplierCompany
                && s.Account.Name == name && s.Id!=id);
        }

        /// <summary>
        /// Skips the supplier being edited, so keeping its own number is allowed.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, int number)
        {
            return await _context.Suppliers
                .AnyAsync(i =>!i.IsDeleted && i.Number == number && i.Id != id);
        }

        /// <summary>
        /// Returns true only when the supplier exists and its account has at least one detail
        /// entry; an unknown id gives false.
        /// </summary>
        public async Task<bool> HasAccountDetailsAsync(Guid id)
        {
            return await _context.Suppliers
                .Include(s=>s.Account)
                .ThenInclude(a=>a.AccountDetails)
                .Where(s => s.Id == id)
                .AnyAsync(s => s.Account.AccountDetails.Any());
        }
    }
}
