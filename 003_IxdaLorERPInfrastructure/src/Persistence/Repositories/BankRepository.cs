/*
 * Reads and checks bank records through an Entity Framework Core context. Most reads skip rows
 * flagged IsDeleted, sort by name and project to lightweight models inside the query, so only the
 * needed columns are fetched. The two SearchAsync overloads instead take a caller predicate and
 * apply no deletion filter of their own. The name checks report whether an active bank already
 * holds a name. UpdateAsync only stages a change on the context, which is written when that
 * context saves.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Bank;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Models.Pagination;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Bank.Queries.GetBanks;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure.Persistence.Extensions;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class BankRepository : Repository<Bank>, IBankRepository
    {
        /// <summary>
        /// The same context instance handed to the base constructor, kept here to query the Banks
        /// set directly.
        /// </summary>
        private readonly ERPDbContext _context;

        public BankRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<Bank> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            // Returns null both for an unknown id and for a soft-deleted bank, so callers cannot
            // tell the two apart.
            return await _context.Banks
                .FirstOrDefaultAsync(b => b.Id == id && !b.IsDeleted, cancellationToken);
        }

        public async Task<PagedList<BankDto>> GetByFilterAsync(FilterBankQuery request, CancellationToken cancellationToken = default)
        {
            var query = _context.Banks.Where(b => !b.IsDeleted);

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                query = query.Where(b => b.Name.Contains(request.SearchTerm));
            }

            // This filter combines with the SearchTerm filter by AND: with SearchTerm "Nat" and
            // Name "Bank", only names containing both substrings are kept.
            if (!string.IsNullOrWhiteSpace(request.Name))
            {
                query = query.Where(b => b.Name.Contains(request.Name));
            }

            // The order is applied before paging, so each page is a slice of the name-sorted list.
            // PaymentMethodsCount counts only non-deleted payment methods and is computed by the
            // database within the same query.
            return await query
                .OrderBy(b => b.Name)
                .Select(b => new BankDto
                {
                    Id = b.Id,
                    Name = b.Name,
                    PaymentMethodsCount = b.PaymentMethods.Count(pm => !pm.IsDeleted)
                })
                .ToPagedListAsync(request.PageNumber, request.PageSize, cancellationToken);
        }

        public async Task<IEnumerable<KeyValuePair>> GetBanksAsync(GetBanksQuery request, CancellationToken cancellationToken = default)
        {
            var query = _context.Banks.Where(b => !b.IsDeleted);

            if (!string.IsNullOrWhiteSpace(request.SearchTerm))
            {
                query = query.Where(b => b.Name.Contains(request.SearchTerm));
            }

            // This KeyValuePair is a non-generic type with settable Key and Value, not the generic
            // System struct.
            return await query
                .OrderBy(b => b.Name)
                .Select(b => new KeyValuePair
                {
                    Key = b.Id,
                    Value = b.Name
                })
                .ToListAsync(cancellationToken);
        }

        public async Task<IEnumerable<OutputModel>> GetPreloadAsync(CancellationToken cancellationToken = default)
        {
            return await _context.Banks
                .Where(b => !b.IsDeleted)
                .OrderBy(b => b.Name)
                .Select(b => new OutputModel
                {
                    Id = b.Id,
                    Name = b.Name
                })
                .ToListAsync(cancellationToken);
        }

        public async Task<IEnumerable<Bank>> SearchAsync(FilterModel model, Expression<Func<Bank, bool>> predicate = null)
        {
            // A null predicate becomes an always-true filter, so every row is eligible,
            // soft-deleted ones included. The later name filter keeps the name order, because
            // Where does not reorder.
            var query = _context.Banks
                .Where(predicate ?? (b => true))
                .OrderBy(b => b.Name)
                .AsQueryable();

            // This check uses IsNullOrEmpty, so a whitespace-only Name still filters here, while
            // the other methods ignore it.
            if (!string.IsNullOrEmpty(model.Name))
            {
                query = query.Where(b => b.Name.Contains(model.Name));
            }

            return await query.ToListAsync();
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(
            Expression<Func<Bank, TResult>> target,
            Expression<Func<Bank, bool>> predicate = null)
        {
            return await _context.Banks
                .Where(predicate ?? (b => true))
                .OrderBy(b => b.Name)
                .Select(target)
                .ToListAsync();
        }

        public Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default)
        {
            // This is an exact equality match, and its case sensitivity follows the database
            // collation.
            return _context.Banks
                .AnyAsync(b => b.Name == name && !b.IsDeleted, cancellationToken);
        }

        public Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default)
        {
            // The bank with the given id is excluded. Renaming bank A to its own current name
            // returns false, while taking another active bank's name returns true.
            return _context.Banks
                .AnyAsync(b => b.Name == name && b.Id != id && !b.IsDeleted, cancellationToken);
        }

        public async Task<bool> HasPaymentMethodsAsync(Guid id)
        {
            // The bank's own IsDeleted flag is not checked, and an id that matches no bank yields
            // false.
            return await _context.Banks
                .Where(b => b.Id == id)
                .AnyAsync(b => b.PaymentMethods.Any(pm => !pm.IsDeleted));
        }

        public Task UpdateAsync(Bank bank)
        {
            // Update marks the entity as modified in the change tracker, and nothing reaches the
            // database until SaveChanges runs on this context.
            _context.Banks.Update(bank);
            return Task.CompletedTask;
        }
    }
}
