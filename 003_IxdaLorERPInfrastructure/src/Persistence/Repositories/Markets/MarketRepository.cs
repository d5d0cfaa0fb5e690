/*
 * Serves the database queries for market records in the same pattern as the marketer repository.
 * FindAsync can load one market with its customer, account and a three-level street chain.
 * SearchAsync filters, counts, sorts, pages and projects the results. The lookups that follow read
 * a classification and check that names and numbers are unique. No Include is used in the search,
 * because EF Core turns the navigation properties used in the filters and the projection into
 * joins.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Markets;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Models.Enums.Market;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Markets;

public class MarketRepository : Repository<Market>, IMarketRepository
{
    private readonly ERPDbContext _context;

    public MarketRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    public override async Task<Market> FindAsync(Guid id, bool includeRelated = false)
    {
        // With includeRelated false, the base lookup is used; unlike the marketer query, this one
        // loads no marketing area.
        if (!includeRelated) return await base.FindAsync(id, includeRelated);

        return await _context.Markets
            .Include(m => m.Customer)
            .ThenInclude(c => c.Account)
            .Include(m => m.Street)
            .ThenInclude(s => s.Parent)
            .ThenInclude(p => p.Parent)
            .Where(m => m.Id == id)
            .FirstOrDefaultAsync();
    }

    public async Task<PaginationModel<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Market, TResult>> target, Expression<Func<Market, bool>> predicate)
    {
        // Pages count from 1, so page 2 with a page size of 10 skips 10 rows.
        var skip = (model.CurrentPage - 1) * model.PageSize;
        var markets = _context.Markets
            .AsNoTracking()
            .Where(predicate ?? (i => true));

        // A positive number filters on the customer number alone. Otherwise IsCompletedData must
        // equal the model's flag.
        if (model.Number > 0)
            markets = markets.Where(m => m.Customer.Number == model.Number);
        else
        {
            if (model.IsCompletedData)
                markets = markets.Where(m => m.Customer.IsCompletedData == true);
            else
                markets = markets.Where(m => m.Customer.IsCompletedData == false);
        }

        // Names match by substring, while phone numbers must match exactly.
        if (!string.IsNullOrWhiteSpace(model.Name))
            markets = markets.Where(m => m.Customer.Account.Name.Contains(model.Name));

        if (!string.IsNullOrWhiteSpace(model.PhoneNumber))
            markets = markets.Where(m => m.Customer.PhoneNumber == model.PhoneNumber);

        // The total is taken before Skip and Take are applied, so it counts every match.
        var total = await markets.CountAsync();
        var data = await markets
            .OrderBy(c => c.Customer.Account.Name)
            .Select(target)
            .Skip(skip)
            .Take(model.PageSize)
            .ToListAsync();

        return new()
        {
            Data = data,
            Total = total,
            CurrentPage = model.CurrentPage,
            PageSize = model.PageSize
        };
    }

    /// <summary>
    /// Here the market's own Id is matched, not an account id. When the market is missing or
    /// deleted, the result is the enum's default value.
    /// </summary>
    public async Task<MarketClassification> GetClassificationById(Guid id)
    {
        return await _context.Markets
            .Where(m => m.Id == id && !m.IsDeleted)
            .Select(m => m.Classification)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Returns true when another market that is not deleted already uses the name; the market's own
    /// id is excluded so it does not conflict with itself.
    /// </summary>
    public async Task<bool> IsExist(Guid id, string name) =>
        await _context.Markets.AnyAsync(m => m.Customer.Account.Name == name && m.Id != id && !m.IsDeleted);

    public async Task<bool> IsExist(Guid id, int number) =>
        await _context.Markets.AnyAsync(m => m.Customer.Number == number && m.Id != id && !m.IsDeleted);
}
