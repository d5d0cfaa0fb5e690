/*
 * Reads inventory detail rows (stock batches) from the shared _context, filtered by inventory,
 * item, state and remaining quantity. Several queries order rows with an expiry date first and the
 * earliest expiry next, so a caller taking rows in order reaches the soonest-expiring stock first.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails;

public class InventoryDetailRepository : Repository<Core.Entities.InventoryDetails.InventoryDetail>, IInventoryDetailRepository
{
    public async Task<IEnumerable<InventoryDetail>> GetByInventoryIdAsync(Guid inventoryId)
    {
        return await _context.InventoryDetails
            .Where(d => d.InventoryId == inventoryId && d.AvailableQuantity > 0)
            .OrderByDescending(d => d.ItemExpiryDate.HasValue)
            .ThenBy(d => d.ItemExpiryDate)
            .ThenBy(d => d.Id)
            .ToListAsync();
    }
    public async Task<IEnumerable<InventoryDetail>> GetByInventoryIdAndItemIdAsync(Guid inventoryId, Guid itemId)
    {
        return await _context.InventoryDetails
            .Where(d => d.ItemId == itemId && d.InventoryId == inventoryId && d.AvailableQuantity != 0)
            .OrderByDescending(d => d.ItemExpiryDate.HasValue)
            .ThenBy(d => d.ItemExpiryDate)
            .ThenBy(d => d.Id)
            .ToListAsync();
    }
    public async Task<IEnumerable<InventoryDetail>> GetAllAvailibleDetailByItemId(Guid itemId)
    {
        return await _context.InventoryDetails
            .Where(i => i.ItemId == itemId && i.AvailableQuantity > 0)
            .ToListAsync();
    }
    public async Task<IEnumerable<InventoryDetail>> GetAccessibleInventoryDetailsAsync(Guid inventoryId, Guid itemId)
    {
        var withExpiryDate = await _context.InventoryDetails
            .Include(i => i.PurchaseInvoicedetail)
            .ThenInclude(p => p.PurchaseInvoice)
            .Include(i => i.ManufacturingDetail)
            .ThenInclude(m => m.Manufacturing)
            .Include(i => i.InventoryMovementDetail)
            .ThenInclude(mv => mv.InventoryMovement)
            .Include(i => i.ItemDamageDetail)
            .ThenInclude(dd => dd.ItemDamage)
            .Where(i => i.InventoryId == inventoryId
                        && i.ItemId == itemId
                        && (i.State == 1)
                        && i.AvailableQuantity > 0
                        && (i.ItemExpiryDate != null
                            ? i.ItemExpiryDate.Value.Date > DateTime.Now.Date
                            : true))
            .OrderByDescending(i => i.ItemExpiryDate.HasValue)
            .ThenBy(i => i.ItemExpiryDate)
            .ToListAsync();

        return withExpiryDate;
    }
    public async Task<IEnumerable<InventoryDetail>> GetAccessibleInventoryDetailsAsync(Guid itemId)
    {
        var withExpiryDate = await _context.InventoryDetails
            .Where(i => i.ItemId == itemId
                        && (i.State != 1) // ÇáãÓÊæÏÚ ÛíÑ ÇáãÎÕÕ
                        && i.AvailableQuantity > 0)
            .ToListAsync();
        return withExpiryDate;
    }
    /// <summary>
    /// With isExpiry true it returns dated rows expiring on or before today; with false, those
    /// expiring after today. Undated rows are never returned, and target is passed into the query
    /// as an expression to shape each result.
    /// </summary>
    private async Task<IEnumerable<TResult>> GetExpiredInventoryDetailsAsync<TResult>(
      bool isExpiry,
      Expression<Func<InventoryDetail, TResult>> target)
    {
        var baseQuery = _context.InventoryDetails
            .Where(i =>
                i.AvailableQuantity > 0 &&
                i.ItemExpiryDate != null &&
                (isExpiry ?
                    i.ItemExpiryDate.Value.Date <= DateTime.Now.Date :
                    i.ItemExpiryDate.Value.Date > DateTime.Now.Date));
        return await baseQuery.Select(target).ToListAsync();
    }
}
