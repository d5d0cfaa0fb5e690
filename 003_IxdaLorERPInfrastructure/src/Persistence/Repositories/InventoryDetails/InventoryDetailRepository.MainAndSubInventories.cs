/*
 * Answers stock questions against the EF Core context's inventory detail rows: which items have
 * available stock, which items are absent from a sub or main inventory, which items have stock
 * elsewhere but none in a main inventory, a margin total over SRT rows, and a pending request
 * quantity. Each method builds a LINQ query on _context, adds optional filters, and runs it
 * asynchronously. Most of the work is done in the database, but the difference method loads two
 * item lists and compares them in memory.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Enums;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        public async Task<IEnumerable<TResult>> GetAllAvailableInventoryAsync<TResult>(FilterModel model, System.Linq.Expressions.Expression<Func<InventoryDetail, TResult>> target)
        {
            // Rows are read without change tracking, and only rows with positive AvailableQuantity
            // qualify. A Guid.Empty inventory id or empty search text skips that filter.
            var query = _context.InventoryDetails.AsNoTracking().AsQueryable().Where(i => i.AvailableQuantity > 0);

            if(model.SearchInventoryId != Guid.Empty)
            {
                query = query.Where(i => i.Inventory.Id == model.SearchInventoryId);
            }
            if(!string.IsNullOrEmpty(model.SearchItem))
            {
                // Both sides are lowered for a case-insensitive substring match, so "bolt" matches
                // "Hex Bolt".
                query = query.Where(i => i.Item.Name.ToLower().Contains(model.SearchItem.ToLower()));
            }

            // The caller's projection is part of the query, so only the selected values are
            // returned.
            return await query.Select(target).ToListAsync();
        }

        public async Task<IEnumerable<ItemModel>> GetAllItemsNotInSubInventoryAsync(Guid subInventoryId)
        {
            // An item is excluded only by an ITM-sourced row in the sub-inventory. Rows there with
            // other sources don't exclude it, and items with no detail rows at all are included.
            var query = from item in _context.Items
                        where !item.InventoryDetails.Any(x => x.InventoryId == subInventoryId && x.Source == TransactionType.ITM)
                        select new ItemModel()
                        {
                            Id = item.Id,
                            Name = item.Name
                        };

            return await query.ToListAsync();
        }

        public async Task<IEnumerable<ItemModel>> GetItemsNotInMainInventoryAsync(Guid mainInventoryId)
        {
            // An item needs positive stock in some other inventory and no detail row at all in the
            // main one. Even a zero-quantity main row excludes it.
            var query = from item in _context.Items
                        where item.InventoryDetails.Any(x => x.InventoryId != mainInventoryId && x.AvailableQuantity > 0) &&
                        !item.InventoryDetails.Any(x => x.InventoryId == mainInventoryId)
                        select new ItemModel()
                        {
                            Id = item.Id,
                            Name = item.Name
                        };

            // Distinct applies to the projected Id and Name pair.
            return await query.Distinct().ToListAsync(); // Ensure no duplicates
        }
        public async Task<IEnumerable<ItemModel>> GetItemsInMainInventoryAsync(Guid mainInventoryId)
        {
            // One main-inventory row with positive stock is enough to include the item.
            var query = from item in _context.Items
                        where item.InventoryDetails.Any(x => x.InventoryId == mainInventoryId &&
                                                             x.AvailableQuantity > 0)
                        select new ItemModel()
                        {
                            Id = item.Id,
                            Name = item.Name
                        };

            return await query.Distinct().ToListAsync(); // Ensure no duplicates
        }

        public async Task<IEnumerable<DailySalesReportModel>> GetSubInventoryToMainInventoryDifferentAsync(
    Guid mainInventoryId,
    IReadOnlyCollection<Guid>? allowedDepartmentIds)
        {
            // An empty id returns an empty result without querying.
            if (mainInventoryId == Guid.Empty)
                return Enumerable.Empty<DailySalesReportModel>();

            // Items with stock in other inventories (not main inventory)
            var otherInventoriesQuery = _context.InventoryDetails
                .Where(inv => inv.InventoryId != mainInventoryId && inv.AvailableQuantity > 0);

            // A null or empty list means no department restriction. Otherwise inventories without
            // a DepartmentId are dropped. The restriction applies only to the other inventories,
            // not to the main one.
            if (allowedDepartmentIds != null && allowedDepartmentIds.Count > 0)
            {
                var deptIds = allowedDepartmentIds.ToList();
                otherInventoriesQuery = otherInventoriesQuery
                    .Where(inv => inv.Inventory.DepartmentId.HasValue && deptIds.Contains(inv.Inventory.DepartmentId.Value));
            }

            // Both item sets are materialised here, and Except later compares the Item objects by
            // their default equality.
            var itemsWithStockInOtherInventories = await otherInventoriesQuery
                .Select(inv => inv.Item)
                .Distinct()
                .ToListAsync();

            // Items with stock in main inventory
            var itemsInMainInventory = await _context.InventoryDetails
                .Where(inv => inv.InventoryId == mainInventoryId && inv.AvailableQuantity > 0)
                .Select(inv => inv.Item)
                .Distinct()
                .ToListAsync();

            // Difference = items in other inventories but not in main inventory
            var finalItems = itemsWithStockInOtherInventories
                .Except(itemsInMainInventory)
                .Select(item => new DailySalesReportModel
                {
                    ItemNumber = item.ItemNumber,
                    ItemName = item.Name
                })
                .OrderBy(item => item.ItemName)
                .ToList();

            // The result is ordered by ItemName and holds only ItemNumber and ItemName.
            return finalItems;
        }





        public async Task<decimal> GrossProfitPerDepartmentAsync(Guid? departmentId)
        {
            // Global query filters are bypassed. Only SRT rows that have stock and a recorded
            // OriginalCostBasis count.
            var query = _context.InventoryDetails.IgnoreQueryFilters()
                .Where(d => d.Source == TransactionType.SRT &&
                d.AvailableQuantity > 0 &&
                d.OriginalCostBasis != null);

            if (departmentId.HasValue)
            {
                query = query.Where(d => d.Inventory.DepartmentId == departmentId.Value);
            }

            // Each row adds (PurchasePrice − OriginalCostBasis) × AvailableQuantity; for example,
            // (12 − 9) × 5 adds 15. No matching rows gives 0.
            return await query
                .SumAsync(d => (d.PurchasePrice - d.OriginalCostBasis.Value) * d.AvailableQuantity);
        }

        public async Task<int> GetPendingRequestQuantityByItemId(Guid? itemId)
        {
            // The result is the QuantityOut of the first STR or STRR row for the item whose
            // QuantityIn is zero. With no ordering, any matching row may supply it, and 0 is
            // returned when none matches.
            var quantity = await _context.InventoryDetails
                .Where(d => d.ItemId == itemId && 
                            (d.Source == TransactionType.STRR || d.Source == TransactionType.STR) && 
                            d.QuantityIn == 0)
                .Select(d => d.QuantityOut)
                .FirstOrDefaultAsync();

            return quantity;
        }
    }
}
