/*
 * Read-only inventory queries built with Entity Framework LINQ: finalized damage lines joined to
 * their stock lots, the available quantity of an item in one inventory, and point-of-sale item
 * lookups by barcode or by name/code. Each method builds one query against _context and runs it
 * asynchronously. Expired stock is excluded by comparing expiry dates with today's local date, so
 * stock that expires today counts as expired. The sales lookups project each matching stock lot
 * into a SalesModel carrying the item's units, prices and default barcodes.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;


namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Returns one row per damaged-item line of a damage that is finalized and not deleted,
        /// optionally limited to one damage.
        /// </summary>
        public async Task<IEnumerable<CustomDamageModelV3>> GetCustomDamagesAsync(Guid? damageId = null)
        {
            // The inner joins drop any damage line whose stock lot, damage, reason, type or
            // inventory row is absent; the reason is joined only for that filtering. The batch
            // join is a left join on batch number, item and expiry date together, so a lot with no
            // matching batch still yields a row with a null ExpireDate.
            var query = from damageItem in _context.InventoryDetailDamagedItems

                        join i in _context.InventoryDetails on damageItem.InventoryDetailId equals i.Id
                        join damage in _context.DamagedItems on damageItem.DamagedItemId equals damage.Id
                        join reason in _context.DamagedReasons on damage.DamagedReasonId equals reason.Id
                        join t in _context.DamagedItemTypes on damage.DamagedItemTypeId equals t.Id
                        join inv in _context.Inventories on i.InventoryId equals inv.Id
                        join ib in _context.ItemBatches
                     on
                     new { i.BatchNumber, i.ItemId, i.ExpireDate }
                     equals
                     new { BatchNumber = ib.Number, ItemId = ib.Item.Id, ExpireDate = ib.ExpireDate }

                        into ibGroup
                        from item in ibGroup.DefaultIfEmpty()

                        where !damage.IsDeleted && damage.IsFinalized
                        select new CustomDamageModelV3
                        {
                            BranchId = inv.BranchId ?? null,
                            DamageLineId = damageItem.Id,
                            DamageId = damage.Id,
                            Barcode = i.Item.Barcode,
                            BatchNumber = i.BatchNumber,
                            DamageNumber = damage.Number,
                            DamageTypeId = t.Id,
                            ExpireDate = item == null ? null : item.ExpireDate,
                            InventoryDetailId = i.Id,
                            InventoryId = i.InventoryId,
                            ItemId = i.ItemId,
                            ItemName = i.Item.Name,
                            QuantityBase = i.Quantity,
                            QuantityDamaged = damageItem.QuantityDamaged,
                            InventoryName = item == null ? (i.Inventory.Description ?? (i.Inventory.Warehouse.Name + " Per " + i.Inventory.CreatedAtUtc)) : item.Inventory.Description,
                            WarehouseId = i.Inventory.WarehouseId,
                            StoreId = i.Inventory.StoreId,
                            DamageTypeName = t.Name,
                        };

            // A null or empty Guid means no damage filter, so every finalized damage line is
            // returned.
            if (damageId != null && damageId != Guid.Empty)
            {
                // Applied after the projection, yet it still becomes part of the SQL filter on the
                // damage id.
                query = query.Where(x => x.DamageId == damageId);
            }

            return await query.ToListAsync();
        }

        /// <summary>
        /// Adds up AvailableQuantity over the active lots of one item in one inventory that still
        /// hold stock and have no expiry date or an expiry date after today.
        /// </summary>
        public async Task<decimal> GetSumOfAvailableQuantityAsync(Guid inventoryId, Guid itemId)
        {
            return await _context.InventoryDetails.Where(i =>
                                i.InventoryId == inventoryId &&
                                i.ItemId == itemId &&
                                i.State == InventoryDetailState.Active &&
                                i.AvailableQuantity > 0 &&
                                (i.ItemExpiryDate != null ? (i.ItemExpiryDate.Value.Date > DateTime.Now.Date) : true)
                            ).SumAsync(i => i.AvailableQuantity);
        }

        public async Task<IEnumerable<SalesModel>> GetSalesModelByInventoryIdAndBarcodeAsync(Guid inventoryId, string barcode, CancellationToken cancellationToken)
        {
            // Honors a cancellation that was requested before the query is built.
            cancellationToken.ThrowIfCancellationRequested();
            // A null barcode becomes an empty string and surrounding spaces are removed, so " 123
            // " matches the stored value "123".
            string? normalizedBarcode = barcode?.Trim() ?? string.Empty;
            DateTime today = DateTime.Now.Date;


            // When inventoryId is Guid.Empty, every lot of a non-deleted item with that barcode on
            // any unit matches, whatever its inventory, quantity or expiry; otherwise only
            // stocked, unexpired lots of that inventory match. Each lot yields its own row, so one
            // item can appear several times.
            return await _context.InventoryDetails
                .AsNoTracking()
                .Where(i =>
                    !i.Item.IsDeleted &&
                    i.Item.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value == normalizedBarcode)) &&
                    (inventoryId == Guid.Empty || 
                    (i.InventoryId == inventoryId &&
                    i.AvailableQuantity > 0 &&
                    (i.ItemExpiryDate == null || i.ItemExpiryDate.Value.Date > today)))
                )
                .Select(inv => new SalesModel
                {
                    Item = new KeyValuePair
                    {
                        Key = inv.Item.Id,
                        Value = inv.Item.Name
                    },
                    IsAlertInSale = inv.Item.AlertInSales,
                    MeasureUnites = inv.Item.ItemMeasureUnits
                        .Select(itemUnit => new ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Name = itemUnit.MeasureUnit.Name,
                            Barcode = itemUnit.BarcodesV2
                                .Where(C => C.IsDefault)
                                .Select(C => C.Value)
                                .FirstOrDefault(),
                            Price = itemUnit.Price,
                            PiceQuantity = itemUnit.Quantity
                        })
                       .ToList()
                })
                .Take(10)
                .ToListAsync(cancellationToken);
        }


        /// <summary>
        /// Finds sellable lots in one inventory for items without serial numbers whose name
        /// contains the text or whose code equals it; inclusive mode first collects the matching
        /// item codes and then matches lots by those codes.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetSalesModelByInventoryIdAndTextAsync(Guid inventoryId, bool inclusive, string name, CancellationToken cancellationToken)
        {
            // An in-memory list seeded with "a" that later receives the matched codes; every entry
            // becomes a code condition below.
            IQueryable<string> p = new List<string>().AsQueryable();
            p = p.Union(new List<string> { "a" });

            var query = _context.InventoryDetails
                .Include(x => x.Item)
                .Where(x =>
                x.InventoryId == inventoryId &&
                !x.Item.IsDeleted
                && !x.Item.HasSerialNumbers
                && x.AvailableQuantity > 0
                && (x.ItemExpiryDate == null || (x.ItemExpiryDate.Value.Date > DateTime.Now.Date)));


            query = query.AsNoTracking();
            if (inclusive)
            {
                // Starts as false so that each Or below widens the match one code at a time.
                var predicate = PredicateBuilder.New<InventoryDetail>(false);


                // Runs a first database query for the codes of matching items, then appends them
                // in memory.
                p = p.Concat(await query.Select(x => x.Item)
                    .Where(x => x.Name.Contains(name) || x.Code == name).Select(x => x.Code)
                    .ToListAsync(cancellationToken));

                foreach (var item in p)
                {
                    // Each lambda captures its own copy of the current code.
                    string i = item;
                    predicate = predicate.Or(x => x.Item.Code == i);
                }

                query = query.Where(predicate);

            }
            else
            {
                // Non-inclusive mode applies the name-contains or code-equals filter straight to
                // the lot query.
                query = query.Where(x => x.Item.Name.Contains(name) || x.Item.Code == name).Where(x => x.Item.Name.Contains(name) || x.Item.Code == name);
            }


            var results = await query.Include(x => x.Item)
            .ThenInclude(x => x.ItemMeasureUnits)
            .ThenInclude(x => x.MeasureUnit)
            .Select(inv => new SalesModel
            {
                Item = new KeyValuePair
                {
                    Key = inv.Item.Id,
                    Value = inv.Item.Name,
                },
                IsAlertInSale = inv.Item.AlertInSales,
                MeasureUnites = inv.Item.ItemMeasureUnits.Select(itemUnit => new ItemUnitsModel
                {
                    Id = itemUnit.MeasureUnit.Id,
                    Name = itemUnit.MeasureUnit.Name,
                    Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                    Price = itemUnit.Price,
                    PiceQuantity = itemUnit.Quantity
                }).ToList()

            })
            .Take(30).ToListAsync(cancellationToken: cancellationToken);

            return results;
        }

    }
}
