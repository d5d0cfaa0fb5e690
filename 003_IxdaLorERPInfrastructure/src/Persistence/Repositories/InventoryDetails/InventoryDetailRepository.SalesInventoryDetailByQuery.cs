/*
 * Returns inventory detail rows for non-deleted items, optionally filtered by name, as SalesModel
 * objects. A flag picks a narrow sellable-stock query capped at five rows or a broad one capped at
 * eight.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        #region async methods

        public async Task<IEnumerable<SalesModel>> GetSalesInventoryDetailByQueryAsync(Guid inventoryId,bool inclusive, string? name, CancellationToken cancellationToken)
        {
            var today = DateTime.Now.Date;
            var query = _context.InventoryDetails
                .Where(i => !i.Item.IsDeleted)
                .AsNoTracking();
            // When inclusive is true, no inventory, state, quantity or expiry filter applies, so
            // inventoryId is ignored.
            if (!inclusive) 
            {
                // Expiry compares whole dates, so an item expiring today is excluded.
                query = query.Where(inv => 
                    inv.InventoryId == inventoryId &&
                    inv.State == InventoryDetailState.Active &&
                    inv.AvailableQuantity > 0 &&
                    (inv.ItemExpiryDate == null || inv.ItemExpiryDate.Value.Date > today));
            }
            if (!string.IsNullOrWhiteSpace(name))
            {
                // Lowercasing matches the stored NameLower column, making the search
                // case-insensitive.
                var searchTerm = name.Trim().ToLower();
                query = query.Where(i => i.Item.NameLower.Contains(searchTerm));
            }
            // Ordering before Take keeps the alphabetically first matches.
            var result = await query.OrderBy(i => i.Item.NameLower).Take(inclusive ? 8 : 5).ToListAsync(cancellationToken);
            return result.Select(inv => new SalesModel(inv)).ToList();
        }

        #endregion
    }
}
