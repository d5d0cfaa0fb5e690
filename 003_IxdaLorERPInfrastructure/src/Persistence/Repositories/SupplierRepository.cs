using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using Account = IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount.Account;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class SupplierRepository : Repository<Supplier>, ISupplierRepository
    {
        private readonly ERPDbContext _context;

        public SupplierRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        // Override FindAsync to include related entities for Supplier
        public override async Task<Supplier?> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
                return await base.FindAsync(id, includeRelated);

            // Loads the place together with three levels of parents, so that region, city and
            // country can be read without further queries.
            return await _context.Suppliers
                .Include(s => s.Account)
                .Include(s => s.Place)
                    .ThenInclude(p => p.Parent)
                        .ThenInclude(p => p.Parent)
                            .ThenInclude(p => p.Parent)
                .FirstOrDefaultAsync(s => s.Id == id);
        }

        /// <summary>
        /// Returns one page projected through target. The page is 1-based: page 3 with a page size
        /// of 20 skips 40 rows.
        /// </summary>
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(Core.Models.Supplier.FilterModel model, System.Linq.Expressions.Expression<Func<Supplier, TResult>> target, bool includeInternalBranches = false)
        {
            var skip = (model.CurrentPage - 1) * model.PageSize;

            var query = _context.Suppliers
                .Include(s => s.Account)
                .Include(s => s.Place)
                    .ThenInclude(p => p.Parent)
                        .ThenInclude(p => p.Parent)
                .OrderBy(i => i.Number)
                .AsQueryable();

            // Suppliers linked to a department are left out unless they are asked for.
            if (!includeInternalBranches)
                query = query.Where(s => s.LinkedDepartmentId == null);

            if (!string.IsNullOrEmpty(model.Name))
                query = query.Where(i => i.Account.Name.ToLower().Contains(model.Name.ToLower()));

            if (!string.IsNullOrWhiteSpace(model.Search))
            {
                // Search and Name are both lowercased before comparing, so the match ignores case.
                // The search term is matched against the name and against the supplier number as
                // text, so "12" also finds number 112.
                var term = model.Search.ToLower();
                query = query.Where(i =>
                    i.Account.Name.ToLower().Contains(term) ||
                    i.Number.ToString().Contains(term));
            }

            if (model.Country is not null)
                query = query.Where(i => i.Place.Parent.Parent.Id == model.Country.Key);

            if (model.City is not null)
                query = query.Where(i => i.Place.Parent.Id == model.City.Key);

            // Zero or a negative number means no number filter.
            if (model.Number > 0)
                query = query.Where(i => i.Number == model.Number);

            return await query.Skip(skip).Take(model.PageSize).Select(target).ToListAsync();
        }


        public async Task<IEnumerable<Supplier>> SearchAsync(Core.Models.Supplier.FilterModel model, System.Linq.Expressions.Expression<Func<Supplier, bool>> predicate = null, bool includeInternalBranches = false)
        {
            var skip = (model.CurrentPage - 1) * model.PageSize;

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

        public async Task<int> GetMaxNumberAsync()
        {
            // MaxAsync throws on an empty sequence, so the row count is checked first and 0 is
            // returned when there are no suppliers. A new number would then start from 1.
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
                query = query.Where(i => i.Place.Parent.Parent.Id == model.Country.Key);

            if (model.City is not null)
                query = query.Where(i => i.Place.Parent.Id == model.City.Key);

            if (model.Number > 0)
                query = query.Where(i => i.Number == model.Number);

            return await query.CountAsync();
        }

        public async Task<IEnumerable<Core.Models.Supplier.SupplierReport.OutputModel>> GetAllSupplierTransactionReportAsync(Core.Models.Supplier.SupplierReport.FilterModel model)
        {
            // The group join collects each supplier's account details together with their
            // documents, so one output row is produced per supplier.
            var query = from Account in _context.Accounts
                        join Supplier in _context.Suppliers
                        on Account.Id equals Supplier.Id
                        join AccountDetail in _context.AccountDetails
                        on Account.Id equals AccountDetail.AccountId
                        join Document in _context.Documents
                        .Include(c => c.Program)
                        .Include(c => c.Type)
                        on AccountDetail.DocumentId equals Document.Id
                        into AccountDetailsGroup
                        select new
                        {
                            Supplier,
                            Account,
                            AccountDetailsGroup
                        };

            // The date filters keep a supplier when any of its details falls on the date side
            // given; each bound is checked on its own. The transaction list itself is not trimmed,
            // so a kept supplier brings all of its transactions.
            if (model.FromDate is not null)
            {
                query = query.Where(c => c.AccountDetailsGroup.Any(d => d.Document.Date.Date >= model.FromDate.Value.Date));
            }
            if (model.ToDate is not null)
            {
                query = query.Where(i => i.AccountDetailsGroup.Any(d => d.Document.Date.Date <= model.ToDate.Value.Date));
            }

            var result = await query.Select(
                i => new Core.Models.Supplier.SupplierReport.OutputModel
                {
                    AccountBalance = 0,
                    Supplier = new SupplierModel.OutputModel
                    {
                        Account = new Core.Models.AccountModel.OutputModel
                        {
                            Type = i.Account.Type,
                            Name = i.Account.Name,
                            Code = i.Account.Code,
                        },
                        Id = i.Supplier.Id,
                        Number = i.Supplier.Number
                    },
                    Transactions = i.AccountDetailsGroup.Select(j => new SupplierModel.OutputModel.TransactionModel
                    {
                        Credit = j.AccountId == j.CreditAccountId ? j.Amount : null,
                        Debit = j.AccountId == j.DebitAccountId ? j.Amount : null,
                        Document = new Core.Models.DocumentModel.OutputModel
                        {
                            Number = j.Document.Number,
                            Date = j.Document.Date,
                            DocumentProgram = j.Document.Program.Name,
                            DocumentType = j.Document.Type.Name,
                            Details = j.Document.Details
                        },
                        Number = j.Number,
                    }).ToList()
                }).ToListAsync();


            return result;
        }



        /// <summary>
        /// Duplicate-name check among suppliers that are not deleted, matching the name exactly and
        /// only on accounts of the supplier type.
        /// </summary>
        public async Task<bool> IsExistAsync(string name)
        {
            var query = await _context.Suppliers
                .Include(s=>s.Account)
                .AnyAsync(s => !s.IsDeleted
                && s.Account.Type == AccountType.Supplier
                && s.Account.Name == name);

            return query;
        }

        /// <summary>
        /// Number uniqueness ignores deleted suppliers, so a deleted supplier's number can be used
        /// again.
        /// </summary>
        public async Task<bool> IsExistAsync(int number)
        {
            return await _context.Suppliers
                .AnyAsync(i => !i.IsDeleted && i.Number == number);
        }

        /// <summary>
        /// The same name check while editing, with the supplier's own id left out so it does not
        /// match itself.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, string name)
        {
            var query = await _context.Suppliers
                .Include(s=>s.Account)
                .AnyAsync(s => !s.IsDeleted
                && s.Account.Type == AccountType.Supplier
                && s.Account.Name == name && s.Id!=id);

            return query;
        }

        public async Task<bool> IsExistAsync(Guid id, int number)
        {
            return await _context.Suppliers
                .AnyAsync(i =>!i.IsDeleted && i.Number == number && i.Id != id);
        }

        /// <summary>
        /// True when the supplier's account has any detail rows, and false when the id is unknown.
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
