/*
 * Queries currencies through the EF Core context for listing, name search, lookup and name checks,
 * each excluding soft-deleted rows except the base-currency lookup. GetAllAsync and SearchAsync
 * take a caller-supplied projection, which is applied inside the query. HasItemAsync reads
 * purchase invoices rather than currencies and reports whether a currency is still referenced.
 */
using Microsoft.EntityFrameworkCore;

using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Resources;

using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class CurrenciesRepository : Repository<Currency>,
        ICurrenciesRepository
    {
        private readonly ERPDbContext _context;

        public CurrenciesRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Overrides the base listing so soft-deleted currencies are removed before the caller's
        /// projection runs.
        /// </summary>
        public override async Task<List<TResult>> GetAllAsync<TResult>(Expression<Func<Currency, TResult>> target)
        {
            return await _context.Currencies.Where(c => !c.IsDeleted).Select(target).ToListAsync();
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Currency, TResult>> target)
        {
            IQueryable<Currency> currencies = _context.Currencies.Where(c => !c.IsDeleted).OrderBy(i => i.Name);

            // Only null or empty skips the filter here, so a whitespace-only name still filters.
            if (!string.IsNullOrEmpty(model.Name))
            {
                currencies = currencies.Where(i => i.Name.Contains(model.Name));
            }

            return await currencies.Select(target).ToListAsync();
        }

        public Task<Currency?> GetByNameAsync(string name)
        {
            return Task.FromResult(_context.Currencies.Where(i => i.Name == name && !i.IsDeleted).FirstOrDefault());
        }

        public async Task<Currency?> GetBaseCurrencyAsync()
        {
            // IgnoreQueryFilters bypasses global query filters and there is no IsDeleted check, so
            // the currency with this code is returned even if other queries would hide it.
            return await _context.Currencies.IgnoreQueryFilters().FirstOrDefaultAsync(c => c.Code == Titles.DenarCode);
        }

        public Task<bool> IsExistAsync(string name)
        {
            return _context.Currencies.AnyAsync(i => i.Name == name && !i.IsDeleted);
        }

        public Task<bool> IsExistAsync(Guid id, string name)
        {
            return _context.Currencies.AnyAsync(i => i.Name == name && i.Id != id && !i.IsDeleted);
        }

        public Task<bool> HasItemAsync(Guid id)
        {
           return _context.PurchaseInvoices.AnyAsync(p => p.CurrencyId == id && !p.IsDeleted);                               
        }
    }
}
