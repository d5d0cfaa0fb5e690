/*
 * Stores and looks up fiscal years through the EF Core context, by id, by code, by a date that
 * falls inside the year, or as the open year covering today. AddAsync only stages the entity in
 * the context and does not save it.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.IRepositories;
using IxdaLor.ERP.Core.Domains.FiscalYears;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public class FiscalYearRepository : IFiscalYearRepository
{
    private readonly ERPDbContext _context;

    public FiscalYearRepository(ERPDbContext context)
    {
        _context = context;
    }

    public async Task AddAsync(FiscalYear entity)
        => await _context.FiscalYears.AddAsync(entity);

    public Task<FiscalYear?> FindAsync(Guid id)
        => _context.FiscalYears.FirstOrDefaultAsync(f => f.Id == id);

    public Task<FiscalYear?> GetByCodeAsync(string code)
        => _context.FiscalYears.FirstOrDefaultAsync(f => f.Code == code);

    /// <summary>
    /// Uses the server's local date. A year matches only when it is Open and today lies within its
    /// inclusive start and end dates. If several match, no ordering decides which one is returned.
    /// </summary>
    public Task<FiscalYear?> GetActiveAsync()
    {
        var today = DateTime.Now.Date;
        return _context.FiscalYears.FirstOrDefaultAsync(f =>
            f.Status == FiscalYearStatus.Open &&
            f.StartDate <= today &&
            f.EndDate >= today);
    }

    /// <summary>
    /// Only the date part is compared, inclusive at both ends, and status is not checked.
    /// </summary>
    public Task<FiscalYear?> GetByDateAsync(DateTime date)
        => _context.FiscalYears.FirstOrDefaultAsync(f =>
            f.StartDate <= date.Date &&
            f.EndDate >= date.Date);

    /// <summary>
    /// Most recent start date first.
    /// </summary>
    public async Task<IReadOnlyList<FiscalYear>> GetAllAsync()
        => await _context.FiscalYears.OrderByDescending(f => f.StartDate).ToListAsync();

    public Task<bool> CodeExistsAsync(string code)
        => _context.FiscalYears.AnyAsync(f => f.Code == code);
}
