/*
 * Serves the database queries for marketer records through ERPDbContext, on top of the generic
 * Repository<Marketer>. FindAsync can load one marketer with its customer, account, street
 * hierarchy and marketing area. SearchAsync returns one filtered, sorted page and projects it into
 * a shape the caller chooses. The remaining methods read a classification and run uniqueness
 * checks. Each method builds its own query on the shared context, so they can be called in any
 * order.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Marketers;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Marketers;

public class MarketerRepository : Repository<Marketer>, IMarketerRepository
{
    /// <summary>
    /// The same context is handed to the base class; it is kept here so the Marketers set can be
    /// queried directly.
    /// </summary>
    private readonly ERPDbContext _context;

    public MarketerRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    public override async Task<Marketer> FindAsync(Guid id, bool includeRelated = false)
    {
        // With includeRelated false, the base lookup is used. Otherwise the street is loaded with
        // its parent and grandparent, three levels in all. The result is null when no marketer has
        // the id.
        if (!includeRelated) return await base.FindAsync(id, includeRelated);

        return await _context.Marketers
            .Include(m => m.Customer)
            .ThenInclude(c => c.Account)
            .Include(m => m.Street)
            .ThenInclude(s => s.Parent)
            .ThenInclude(p => p.Parent)
            .Include(m => m.MarketingArea)
            .Where(m => m.Id == id)
            .FirstOrDefaultAsync();
    }

    public async Task<PaginationModel<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Marketer, TResult>> target, Expression<Func<Marketer, bool>> predicate)
    {
        // Pages count from 1: page 3 with a page size of 20 skips 40 rows.
        var skip = (model.CurrentPage - 1) * model.PageSize;
        // The results are not tracked, so edits to them are not saved by this context. A null
        // predicate becomes a filter that matches every row.
        var marketers = _context.Marketers
            .AsNoTracking()
            .Include(m => m.Customer)
            .ThenInclude(c => c.Account)
            .Include(m => m.MarketingArea)
            .Where(predicate ?? (i => true));

        // A positive customer number takes the place of the completed-data filter. Otherwise only
        // customers whose IsCompletedData equals the flag are kept, so complete and incomplete
        // records never appear in the same result.
        if (model.Number > 0)
            marketers = marketers.Where(m => m.Customer.Number == model.Number);
        else
        {
            if (model.IsCompletedData)
                marketers = marketers.Where(m => m.Customer.IsCompletedData == true);
            else
                marketers = marketers.Where(m => m.Customer.IsCompletedData == false);
        }

        if (!string.IsNullOrWhiteSpace(model.Name))
            marketers = marketers.Where(m => m.Customer.Account.Name.Contains(model.Name));

        if (!string.IsNullOrWhiteSpace(model.PhoneNumber))
            marketers = marketers.Where(m => m.Customer.PhoneNumber == model.PhoneNumber);

        // The count runs after every filter but before paging, so Total covers all matches and not
        // just this page.
        var total = await marketers.CountAsync();
        // Sorting comes before Skip and Take, so each page is cut from the same stable order.
        var data = await marketers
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
    /// The id is matched against the customer's AccountId, not the marketer's own Id. If no live
    /// row matches, the result is the enum's default value.
    /// </summary>
    public async Task<MarketerClassification> GetClassificationById(Guid id)
    {
        return await _context.Marketers
            .Where(m => m.Customer.AccountId == id && !m.IsDeleted)
            .Select(m => m.Classification)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// This check and the ones below return true only when a different marketer that is not deleted
    /// already holds the value, so the record being edited never conflicts with itself.
    /// </summary>
    public async Task<bool> IsExist(Guid id, string name) =>
        await _context.Marketers.AnyAsync(m => m.Customer.Account.Name == name && m.Id != id && !m.IsDeleted);

    public async Task<bool> IsExist(Guid id, int number) =>
        await _context.Marketers.AnyAsync(m => m.Customer.Number == number && m.Id != id && !m.IsDeleted);

    public async Task<bool> IsExistByCardNumber(Guid id, string cardNumber) =>
        await _context.Marketers.AnyAsync(m => m.CardNumber == cardNumber && m.Id != id && !m.IsDeleted);

    public async Task<bool> IsExistByPassportNumber(Guid id, string passportNumber) =>
        await _context.Marketers.AnyAsync(m => m.PassportNumber == passportNumber && m.Id != id && !m.IsDeleted);
}
