/*
 * Reads inventory detail accounting history rows without change tracking, in one of two ways: as a
 * date-filtered page sorted newest first, or as a pair of values from the newest and oldest rows
 * in a date range for the profit report. Both queries compare only the date part of Date, so each
 * bound includes its whole day.
 */
using IxdaLor.ERP.Application.IRepositories.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models.Pagination;
using Microsoft.EntityFrameworkCore;
using ProfitReportFilterModel = IxdaLor.ERP.Core.Models.ProfitReports.FilterModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetailAccountingHistories;

public class InventoryDetailAccountingHistoryRepository(ERPDbContext context) : Repository<InventoryDetailAccountingHistory>(context), IInventoryDetailAccountingHistoryRepository
{
    private readonly ERPDbContext _context = context;

    public async Task<PaginationModel<OutputModel>> SearchAsync(FilterModel model)
    {
        // Turns the one-based page number into a row offset, e.g. page 3 with size 10 skips 20
        // rows.
        var skip = (model.CurrentPage - 1) * model.PageSize;

        var inventoryDetailAccountings = _context.InventoryDetailAccountingHistories.AsNoTracking().OrderByDescending(ul => ul.Date).AsQueryable();

        if (model.StartDate.HasValue)
        {
            inventoryDetailAccountings = inventoryDetailAccountings.Where(ul => ul.Date.Date >= model.StartDate.Value.Date);
        }

        if (model.EndDate.HasValue)
        {
            inventoryDetailAccountings = inventoryDetailAccountings.Where(ul => ul.Date.Date <= model.EndDate.Value.Date);
        }

        // Counted after the date filters but before paging, so Total covers every matching row
        // rather than only this page.
        int total = await inventoryDetailAccountings.CountAsync();

        // Each row's FirstPeriodProductionsValue is reported as TotalInventoryDetailAccounting.
        var items = await inventoryDetailAccountings.Select(select => new OutputModel
        {
            OperationNumber = select.OperationNumber,
            OperationType = select.OperationType,
            TotalInventoryDetailAccounting = select.FirstPeriodProductionsValue,
            Date = select.Date
        }).Skip(skip).Take(model.PageSize).ToListAsync();

        return new PaginationModel<OutputModel>
        {
            Data = items,
            Total = total,
            CurrentPage = model.CurrentPage,
            PageSize = model.PageSize
        };
    }


    public async Task<(decimal TotalCost, decimal TotalExpenses)> GetInventoryDetailAccountingHistoryAsync(ProfitReportFilterModel model)
    {
        // Sorting newest first, with Id breaking ties between equal dates, makes First the latest
        // row in the range and Last the earliest.
        var inventoryDetailAccountings = _context.InventoryDetailAccountingHistories.AsNoTracking().Where(ul => ul.Date.Date >= model.StartDate.Date && ul.Date.Date <= model.EndDate.Date).OrderByDescending(ul => ul.Date).ThenByDescending(ul => ul.Id);

        if (inventoryDetailAccountings.Any())
        {
            // TotalCost takes the latest row's value and TotalExpenses the earliest row's.
            return (inventoryDetailAccountings.First().FirstPeriodProductionsValue, inventoryDetailAccountings.Last().FirstPeriodProductionsValue);
        }
        // An empty range yields zero for both values.
        return new();
    }
}
