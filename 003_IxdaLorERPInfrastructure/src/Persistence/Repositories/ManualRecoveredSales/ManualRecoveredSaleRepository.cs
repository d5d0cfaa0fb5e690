/*
 * Reads and queries manual recovered sale records through EF Core on the shared database context,
 * building on the generic Repository base. The two GetWith methods return tracked entities with
 * their details, accounts and inventory loaded in one query. The edit, search and detail queries
 * are no-tracking projections into edit models or a shape chosen by the caller. GetMaxNumber and
 * IsNumberExistAsync help pick and check the sequential Number.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ManualRecoveredSales;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManualRecoveredSales;

public class ManualRecoveredSaleRepository : Repository<ManualRecoveredSale>, IManualRecoveredSaleRepository
{
    private readonly ERPDbContext _context;

    public ManualRecoveredSaleRepository(ERPDbContext context)
        : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// Returns the next free number: the current maximum plus one, or 1 when no rows exist (max 41
    /// gives 42). AnyAsync runs first because MaxAsync over an empty set of non-nullable ints
    /// throws.
    /// </summary>
    public async Task<int> GetMaxNumber()
    {
        return (await _context.ManualRecoveredSales.AnyAsync()) ? (await _context.ManualRecoveredSales.MaxAsync(m => m.Number) + 1) : await Task.FromResult(1);
    }

    public async Task<ManualRecoveredSale> GetWithDetailsAsync(Guid id)
    {
        return await _context.ManualRecoveredSales
            .Include(m => m.Details)
                .ThenInclude(d => d.ItemMeasureUnit)
                .ThenInclude(im => im.Item)
            .Include(m => m.TargetAccount)
            .Include(m => m.PaymentAccount)
            .Include(m => m.Inventory)
            .Where(m => m.Id == id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Same graph as GetWithDetailsAsync, plus each detail's InventoryDetail. Details is included
    /// twice because each Include starts a new path from the root, so both branches under Details
    /// get loaded.
    /// </summary>
    public async Task<ManualRecoveredSale> GetWithDetailsAndBatchesAsync(Guid id)
    {
        return await _context.ManualRecoveredSales
            .Include(m => m.Details)
                .ThenInclude(d => d.ItemMeasureUnit)
                .ThenInclude(im => im.Item)
            .Include(m => m.Details)
                .ThenInclude(d => d.InventoryDetail)
            .Include(m => m.TargetAccount)
            .Include(m => m.PaymentAccount)
            .Include(m => m.Inventory)
            .Where(m => m.Id == id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Projected server-side without tracking, so no Include is needed, and the result is null when
    /// the id matches nothing. PaymentAccountName is null when the sale has no payment account.
    /// </summary>
    public async Task<OutputEditModel> GetForEditAsync(Guid id)
    {
        return await _context.ManualRecoveredSales
            .AsNoTracking()
            .Where(m => m.Id == id)
            .Select(m => new OutputEditModel
            {
                Id = m.Id,
                Number = m.Number,
                Date = m.Date,
                Total = m.Total,
                PaidValue = m.PaidValue,
                TargetAccountId = m.TargetAccountId,
                TargetAccountName = m.TargetAccount.Name,
                PaymentAccountId = m.PaymentAccountId,
                PaymentAccountName = m.PaymentAccount != null ? m.PaymentAccount.Name : null,
                InventoryId = m.InventoryId,
                Details = m.Details.Select(d => new DetailEditModel
                {
                    Id = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    ItemName = d.ItemMeasureUnit.Item.Name,
                    MeasureUnitName = d.ItemMeasureUnit.MeasureUnit.Name,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    ExpiryDate = d.InventoryDetail.ItemExpiryDate,
                    InventoryDetailId = d.InventoryDetailId
                }).ToList()
            })
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Results are always newest first by Date. The Number value picks the filter: 0 filters by
    /// StartDate to EndDate, comparing calendar days and including both ends. A positive Number
    /// matches that number exactly and ignores the dates. A negative Number applies neither filter.
    /// </summary>
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<ManualRecoveredSale, TResult>> target)
    {
        var query = _context.ManualRecoveredSales
            .AsNoTracking()
            .OrderByDescending(m => m.Date)
            .AsQueryable();

        if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
        {
            // When department ids are given, sales with no DepartmentId are left out.
            var ids = model.DepartmentIds.ToList();
            query = query.Where(m => m.DepartmentId.HasValue && ids.Contains(m.DepartmentId.Value));
        }

        if (model.Number == 0)
        {
            query = query.Where(m => m.Date.Date >= model.StartDate.Date && m.Date.Date <= model.EndDate.Date);
        }

        if (model.Number > 0)
        {
            query = query.Where(m => m.Number == model.Number);
        }

        return await query.Select(target).ToListAsync();
    }

    /// <summary>
    /// Flattens the details of one sale into the caller's shape. An unknown id gives an empty list,
    /// not null.
    /// </summary>
    public async Task<IEnumerable<TResult>> GetDetailsAsync<TResult>(Guid manualRecoveredSaleId, Expression<Func<ManualRecoveredSaleDetail, TResult>> target)
    {
        return await _context.ManualRecoveredSales
            .AsNoTracking()
            .Where(m => m.Id == manualRecoveredSaleId)
            .SelectMany(m => m.Details)
            .Select(target)
            .ToListAsync();
    }

    public async Task<bool> IsNumberExistAsync(int number)
    {
        return await _context.ManualRecoveredSales.AnyAsync(m => m.Number == number);
    }
}
