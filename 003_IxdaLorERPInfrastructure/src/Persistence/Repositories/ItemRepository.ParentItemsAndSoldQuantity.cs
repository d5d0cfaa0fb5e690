/*
 * Builds item lists with their measure units, prices and stock figures for one inventory, and
 * works out how much of an item measure unit has been sold there. The list methods pick the items
 * first, through either the GetItems stored procedure or FilterBy. They then load the measure-unit
 * rows from InventoryDetailsBasedOnMeasureUnit, group them by item id, and attach each group to
 * its item, so an item with no rows gets an empty list. The sold-quantity methods add up
 * outward-permission rows that are not marked as returns, and the barcode overload falls back
 * through several barcode and unit-quantity matches when an exact barcode match sums to zero.
 */
using LinqKit;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Extensions;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using System.Data;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

    public partial class ItemRepository(ErpContext context) : Repository<Item>(context), IItemRepository
    {
        /// <summary>
        /// Returns items with their measure units, either as the full list when getAll is true or
        /// as one page of page and perPage. When projectId is given, the item rows come from the
        /// GetItems stored procedure. Otherwise they come from FilterBy with the other filters.
        /// </summary>
        public async Task<ICollection<Item.MeasureUnitWQuntityModelCostom>> GetItemsWMeasureUnitsQNPEsQParentItemsAsync(string? itemName, ItemColor? itemColor, ItemSize? itemSize, Guid? projectId, DateTime? fromDate, DateTime? toDate, Guid? inventoryId, bool? outputAlert, Guid? requestedItemId,
            int page, int perPage, bool? onlySizing, bool getAll = false, CancellationToken cancellationToken = default)
        {
            // Both branches project to the same six scalar columns, so the shared mapping code
            // below can handle either source.
            List<(Guid Id, string Name, ItemColor ItemColor, ItemSize ItemSize, bool AlertInPurchase, bool IsSizing)> allItems;
            if (projectId is not null)
            {
                // The parameter order in this EXEC text must match the SqlParameter list by name.
                // Page and PerPage are sent to the procedure as well.
                var query = "EXEC GetItems @ItemName, @ItemColor, @ItemSize, @ProjectName, @FromDate, @ToDate, @InventoryId, @RequestedItemId, @OnlySizing, @Page, @PerPage";

                // Each nullable filter is sent as DBNull.Value when it is absent, so a missing
                // filter reaches the procedure as SQL NULL and not as a default value.
                List<SqlParameter> sqlParams = [
                new SqlParameter("ItemName", SqlDbType.NVarChar){ Value = itemName ?? (object)DBNull.Value},
                new SqlParameter("ItemColor", SqlDbType.Int){ Value = (int?)itemColor ?? (object)DBNull.Value},
                new SqlParameter("ItemSize", SqlDbType.Int){ Value = (int?)itemSize ?? (object)DBNull.Value},
                new SqlParameter("ProjectName", SqlDbType.NVarChar){ Value = projectId ?? (object)DBNull.Value},
                new SqlParameter("FromDate", SqlDbType.DateTime){ Value = fromDate ?? (object)DBNull.Value},
                new SqlParameter("ToDate", SqlDbType.DateTime){ Value = toDate ?? (object)DBNull.Value},
                new SqlParameter("InventoryId", SqlDbType.UniqueIdentifier){ Value = inventoryId ?? (object)DBNull.Value},
                new SqlParameter("RequestedItemId", SqlDbType.UniqueIdentifier){ Value = requestedItemId ?? (object)DBNull.Value},
                new SqlParameter("OnlySizing", SqlDbType.Bit){ Value = onlySizing ?? (object)DBNull.Value},
                new SqlParameter("Page", SqlDbType.Int){ Value = page },
                new SqlParameter("PerPage", SqlDbType.Int){ Value = perPage },
            ];



                // The procedure's result set is mapped onto the Item entity, so its columns must
                // match Item's mapped columns. AsNoTracking keeps these read-only rows out of the
                // change tracker.
                allItems = await Context.Set<Item>().
                   AsNoTracking()
                    .FromSqlRaw(query, sqlParams.ToArray())
                    .Select(x => new ValueTuple<Guid, string, ItemColor, ItemSize, bool, bool>(x.Id, x.Name, x.ItemColor, x.ItemSize, x.AlertInPurchase, x.IsSizing))
                    .ToListAsync(cancellationToken: cancellationToken)
                    .ConfigureAwait(false);
            }
            else
            {
                // FilterBy receives page, perPage and getAll, so any paging or unpaged choice made
                // there shapes allItems.
                var query = FilterBy(new FilterModel(name: itemName, color: itemColor, size: itemSize, inventoryId: inventoryId, outputAlert: outputAlert, requestedItemId: requestedItemId, onlySizing: onlySizing), page, perPage, getAll);

                allItems = await query.AsNoTracking()
                    .Select(x => new ValueTuple<Guid, string, ItemColor, ItemSize, bool, bool>(x.Id, x.Name, x.ItemColor, x.ItemSize, x.AlertInPurchase, x.IsSizing))
                      .ToListAsync(cancellationToken: cancellationToken)
                    .ConfigureAwait(false);
            }

            // Loads measure-unit data for every item in the table, not only the items in allItems.
            // Distinct collapses the many inventory rows that share the same item, unit and price
            // values into one entry.
            var measureUnits = await InventoryDetailsBasedOnMeasureUnit.AsNoTracking()
                .Select(id => new
                {
                    ItemId = id.ItemMeasureUnitFk.ItemFk.Id,
                    id.ItemMeasureUnitFk.MeasureUnitFk.Quantity,
                    Price = id.ItemMeasureUnitFk.SalsePrice,
                    id.ItemMeasureUnitFk.SecondPrice,
                    id.ItemMeasureUnitFk.ThirdPrice,
                    id.ItemMeasureUnitFk.LastPurchasePrice,
                    MeasureUnitId = id.ItemMeasureUnitFk.MeasureUnitFk.Id,
                    MeasureUnitName = id.ItemMeasureUnitFk.MeasureUnitFk.Name,
                    id.ItemMeasureUnitFk.MeasureUnitFk.DefaultBarcode
                })
                .Distinct()
                .ToListAsync(cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // A dictionary keyed by item id gives each item a direct lookup of its units instead
            // of a scan of the whole list.
            var measureUnitsByItem = measureUnits.GroupBy(mu => mu.ItemId)
                .ToDictionary(itemGroup => itemGroup.Key, itemGroup => itemGroup.ToList());

            // Quantity and QuantityOfBox both take the unit's own Quantity here, and Price and
            // SalsePrice both take the item measure unit's sale price.
            var items = allItems.Select(x => new Item.MeasureUnitWQuntityModelCostom()
            {
                Item = new() { Key = x.Id, Value = x.Name },
                ItemColor = x.ItemColor,
                ItemSize = x.ItemSize,
                AlertInPurchase = x.AlertInPurchase,
                IsSizing = x.IsSizing,
                ItemMeasureUnit = measureUnitsByItem.ContainsKey(x.Id) ? measureUnitsByItem[x.Id].Select(mu => new ItemMeasureUnit.ItemMeasureUnitCostom()
                {
                    MeasureUnit = new()
                    {
                        MeasureUnit = new() { Key = mu.MeasureUnitId, Value = mu.MeasureUnitName },
                        Barcode = mu.DefaultBarcode,
                        SalsePrice = mu.Price,
                        QuantityOfBox = mu.Quantity,
                        SecondPrice = mu.SecondPrice,
                        ThirdPrice = mu.ThirdPrice
                    },
                    Quantity = mu.Quantity,
                    Price = mu.Price,
                    LastPurchasePrice = mu.LastPurchasePrice
                }).ToList() : []
            }).ToList();

            // With getAll the whole in-memory list is returned. Otherwise ToPagedResult cuts the
            // page from it.
            if (getAll)
                return items;
            return items.ToPagedResult(page, perPage);
        }
        /// <summary>
        /// Returns items picked by FilterBy, with per-unit available, sold and last-100-days sold
        /// figures for model.InventoryId. The three totals are inventory-wide, not per item, and
        /// each unit shows them divided by its Quantity.
        /// </summary>
        public async Task<ICollection<Item.MeasureUnitWQuntityModelCostom>> GetItemsByFilterWMeasureUnitsQNPEsQParentItemsAsync(FilterModel model, int page, int perPage, CancellationToken cancellationToken = default)
        {
            var query = FilterBy(model, page, perPage);

            // Counts outward rows in this inventory that are not customer or supplier returns. A
            // null sum, which happens when no rows match, becomes 0 before rounding to three
            // decimals.
            var sold = Math.Round(InventoryDetailsBasedOnMeasureUnit.Where(x => x.OutwardPermissionRowFk1_Item != null
                && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForCustomer && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForSupplier
                && x.OutwardPermissionRowFk1.InventoryFk.Id == model.InventoryId).Sum(x => (decimal?)x.Quantity) ?? 0, 3);

            // Combines sums of inward rows whose permission type has TotalType.Office with outward
            // non-return rows, both limited to this inventory.
            var availableQuantity = Math.Round(InventoryDetailsBasedOnMeasureUnit.Where(x => x.InwardPermissionRowFk1_Item != null 
                && x.InwardPermissionRowFk1.InwardPermissionFk.InwardPermissionTypeFk.TotalType == TotalType.Office
                && x.InwardPermissionRowFk1.InventoryFk.Id == model.InventoryId).Sum(x => (decimal?)x.Quantity) ?? 0 
                - InventoryDetailsBasedOnMeasureUnit.Where(x => x.OutwardPermissionRowFk1_Item != null
                && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForCustomer && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForSupplier
                && x.OutwardPermissionRowFk1.InventoryFk.Id == model.InventoryId).Sum(x => (decimal?)x.Quantity) ?? 0, 3);   

            // Same filter as sold, but only for permissions dated within 100 days before
            // DateTime.Now.
            var oneHundredDaysSold = Math.Round(InventoryDetailsBasedOnMeasureUnit.Where(x => x.OutwardPermissionRowFk1_Item != null && x.OutwardPermissionRowFk1.OutwardPermissionFk.Date > DateTime.Now.AddDays(-100)
                && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForCustomer && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForSupplier
                && x.OutwardPermissionRowFk1.InventoryFk.Id == model.InventoryId).Sum(x => (decimal?)x.Quantity) ?? 0, 3);

            // Groups every inventory-detail row, first by item and then by measure unit, and runs
            // the query without async. Each unit takes its name, barcode and prices from the first
            // row in its group. Example: if sold is 120 and the unit Quantity is 12, SoldQuantity
            // is 10.
            var measureUnitsByItem = InventoryDetailsBasedOnMeasureUnit.GroupBy(id => id.ItemMeasureUnitFk.ItemFk.Id)
                .ToDictionary(itemGroup => itemGroup.Key, itemGroup => itemGroup.GroupBy(id => id.ItemMeasureUnitFk.MeasureUnitFk.Id)
                                .Select(muGroup => new
                                {
                                    MeasureUnitId = muGroup.Key,
                                    muGroup.First().ItemMeasureUnitFk.MeasureUnitFk.Name,
                                    muGroup.First().ItemMeasureUnitFk.MeasureUnitFk.DefaultBarcode,
                                    muGroup.First().ItemMeasureUnitFk.SalsePrice,
                                    muGroup.First().ItemMeasureUnitFk.MeasureUnitFk.Quantity,
                                    muGroup.First().ItemMeasureUnitFk.LastPurchasePrice,
                                    muGroup.First().ItemMeasureUnitFk.SecondPrice,
                                    muGroup.First().ItemMeasureUnitFk.ThirdPrice
                                })
                                .Select(x => new
                                {
                                    x.MeasureUnitId,
                                    x.DefaultBarcode,
                                    x.Name,
                                    Quantity = Math.Round(availableQuantity / x.Quantity, 3),
                                    x.LastPurchasePrice,
                                    SoldQuantity = Math.Round(sold / x.Quantity, 3),
                                    x.SalsePrice,
                                    OneHundredDaysSold = Math.Round(oneHundredDaysSold / x.Quantity, 3),
                                    x.SecondPrice,
                                    x.ThirdPrice
                                }).ToList());

            // The filtered query runs asynchronously, and each item's units are looked up in the
            // in-memory dictionary built above.
            var result = await query.Select(x => new Item.MeasureUnitWQuntityModelCostom()
            {
                Item = new() { Key = x.Id, Value = x.Name },
                ItemColor = x.ItemColor,
                ItemSize = x.ItemSize,
                AlertInPurchase = x.AlertInPurchase,
                IsSizing = x.IsSizing,
                ItemMeasureUnit = measureUnitsByItem.ContainsKey(x.Id) ? measureUnitsByItem[x.Id].Select(mu => new ItemMeasureUnit.ItemMeasureUnitCostom()
                {
                    MeasureUnit = new()
                    {
                        MeasureUnit = new() { Key = mu.MeasureUnitId, Value = mu.Name },
                        Barcode = mu.DefaultBarcode,
                        SalsePrice = mu.SalsePrice,
                        QuantityOfBox = mu.Quantity,
                        SecondPrice = mu.SecondPrice,
                        ThirdPrice = mu.ThirdPrice
                    },
                    Quantity = mu.Quantity,
                    Price = mu.SalsePrice,
                    LastPurchasePrice = mu.LastPurchasePrice
                })
                .ToList() : []
            }).ToListAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Sums sold quantity for one item measure unit id in one inventory, leaving out
        /// customer-return permissions, and gives 0 when no rows match.
        /// </summary>
        public async Task<decimal> GetSoldQuantityByInventoryAsync(Guid id, Guid inventoryId, CancellationToken cancellationToken = default) =>
                    Math.Round(await InventoryDetailsBasedOnMeasureUnit.AsNoTracking()
                    .Where(x => x.ItemMeasureUnitFk.Id == id && x.OutwardPermissionRowFk1_Item != null && x.OutwardPermissionRowFk1.InventoryFk.Id == inventoryId
                        && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForCustomer)
                    .SumAsync(x => (decimal?)x.Quantity, cancellationToken: cancellationToken).ConfigureAwait(false) ?? 0, 3);

        /// <summary>
        /// Sums sold quantity for one item measure unit in one inventory, using the barcode to
        /// choose which rows count and how their quantities are scaled.
        /// </summary>
        public async Task<decimal> GetSoldQuantityByInventoryAsync(Guid id, string barcode, Guid inventoryId, CancellationToken cancellationToken = default)
        {
            // The base query keeps outward rows for this item measure unit and inventory that are
            // neither customer nor supplier returns. Every later attempt narrows this same query.
            var sois = InventoryDetailsBasedOnMeasureUnit.AsNoTracking().Where(x => x.ItemMeasureUnitFk.Id == id && x.OutwardPermissionRowFk1_Item != null && x.OutwardPermissionRowFk1.InventoryFk.Id == inventoryId
                 && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForCustomer && !x.OutwardPermissionRowFk1.OutwardPermissionFk.IsReturnForSupplier);

            // The first attempt keeps only rows whose unit barcode equals the given barcode
            // exactly.
            var first = await sois.
                Where(x => x.ItemMeasureUnitFk.MeasureUnitFk.DefaultBarcode == barcode)
                .SumAsync(x => (decimal?)x.Quantity, cancellationToken: cancellationToken).ConfigureAwait(false) ?? 0;

            // barcodeInt is only parsed when the exact match sums to zero. The last fallback is
            // reached only along that path, so barcodeInt has been parsed by then.
            var barcodeInt = 0;
            if (first == 0)
            {
                // A barcode that is not an integer cannot feed the quantity arithmetic below, so
                // the method throws.
                if (!int.TryParse(barcode, out barcodeInt))
                    throw new("unknown for program");

                // Keeps units whose barcode starts with the given barcode and whose Quantity is
                // above barcodeInt and divides it. Each row is scaled by unit Quantity divided by
                // barcodeInt.
                first = await sois.Where(x => x.ItemMeasureUnitFk.MeasureUnitFk.Quantity > barcodeInt &&  barcodeInt % x.ItemMeasureUnitFk.MeasureUnitFk.Quantity == 0 &&
                     x.ItemMeasureUnitFk.MeasureUnitFk.DefaultBarcode.StartsWith(barcode))
                .SumAsync(x => (decimal?)(x.Quantity * x.ItemMeasureUnitFk.MeasureUnitFk.Quantity / barcodeInt), cancellationToken: cancellationToken).ConfigureAwait(false) ?? 0;

                // Tried only if the previous sum is still zero. It uses the same prefix and
                // larger-Quantity test but requires that Quantity does not divide barcodeInt.
                if (first == 0)
                    first = await sois.Include(x => x.MeasureUnitDetailFk).Where(x => barcodeInt % x.ItemMeasureUnitFk.MeasureUnitFk.Quantity > 0 && x.ItemMeasureUnitFk.MeasureUnitFk.Quantity > barcodeInt &&
                     x.ItemMeasureUnitFk.MeasureUnitFk.DefaultBarcode.StartsWith(barcode))
                .SumAsync(x => (decimal?)(x.Quantity * x.ItemMeasureUnitFk.MeasureUnitFk.Quantity / barcodeInt), cancellationToken: cancellationToken).ConfigureAwait(false) ?? 0;
            }

            if (first == 0)
            {
                // The last fallback keeps units whose barcode is a prefix of the given barcode and
                // whose Quantity is below barcodeInt and divides it. Example: 6 sold of a unit
                // with Quantity 4 and barcodeInt 12 gives 6*4/12 = 2.
                var iiqu = await sois.Where(x => x.ItemMeasureUnitFk.MeasureUnitFk.Quantity < barcodeInt && barcodeInt % x.ItemMeasureUnitFk.MeasureUnitFk.Quantity == 0 &&
                     barcode.StartsWith(x.ItemMeasureUnitFk.MeasureUnitFk.DefaultBarcode))
                .SumAsync(x => (decimal?)(x.Quantity * x.ItemMeasureUnitFk.MeasureUnitFk.Quantity / barcodeInt), cancellationToken: cancellationToken).ConfigureAwait(false) ?? 0;
                return iiqu;
            }

            return first;
        }
    }
