/*
 * Builds the stock reports and item lookups that read InventoryDetail rows, each row carrying an
 * item, an inventory, an expiry date, a purchase price and an available quantity. The listing
 * methods narrow rows by the first entry of each selection list, group them, sum AvailableQuantity
 * per group, store the group count in totalRecord and return one page wrapped in OutputResult,
 * turning any exception into a single failed entry. Methods ending in Excel load the whole table
 * with its related item data and repeat those steps in memory. The single-row lookups return null
 * or an empty list when nothing matches, and the alternative search calls GetNearFinishItemAsync,
 * which also overwrites totalRecord.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Application.IRepositories.IStorage;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.SaleInvoices;
using IxdaLor.ERP.Core.Entities.Sales;
using IxdaLor.ERP.Core.Models.DistinctModel;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Different;
using IxdaLor.ERP.Infrastructure.Extensions;
using IxdaLor.ERP.Infrastructure.Extensions.IQueryableExtensions;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<Core.Entities.InventoryDetails.InventoryDetail>, IInventoryDetailRepository
    {
        
        /// <summary>
        /// Lists stock grouped by item, inventory, expiry date and purchase price, optionally
        /// limited to rows expiring within NearExpiryDays and to a purchase price range. The body
        /// contains no await, so the database work runs synchronously on the caller's thread and
        /// the returned task is already complete.
        /// </summary>
        public async Task<List<OutputResult<OutputModel>>> GetCheckItemExpiryDateAsync(InputModel inputModel, int page, int pageSize)
        {
            // Stays empty when nothing matches; a failure shows up only as one entry with
            // IsSucceeded false, so callers can tell an empty report from an error.
            var expiryDateItems = new List<OutputResult<OutputModel>>();
            
            try
            {
                // The filters below are composed onto this query and sent to the database as one
                // statement when the grouping step first enumerates it.
                IQueryable<Core.Entities.InventoryDetails.InventoryDetail>? inventoryDetails = _context.InventoryDetails.AsQueryable();

                // The property pattern is false for null, zero and negative values, so all of
                // those skip the expiry cut-off.
                if (inputModel.NearExpiryDays is > 0)
                {

                    // The cut-off is the current local time plus the given days, time of day
                    // included: with NearExpiryDays 30, a row expiring 29 days from now passes,
                    // and so does any row whose expiry date is already past.
                    var day =  DateTime.Now.AddDays(inputModel.NearExpiryDays ?? 0);
                    inventoryDetails = inventoryDetails.Where(m => m.ItemExpiryDate <= day);
                }

                // Only the first selected item is used and further entries are ignored.
                if (inputModel.Items.Count > 0)
                {

                    // The Guid constructor throws on a null or malformed Id; the catch below turns
                    // that into a failed result.
                    var inventoryDetailsId = new Guid(inputModel.Items.FirstOrDefault().Id);
                    // When the parsed Guid is empty, the predicate switches to comparing the row's
                    // own Id with the empty Guid instead of matching an item.
                    inventoryDetails = inventoryDetails.Where(m => !inventoryDetailsId.Equals(default(Guid)) ? inventoryDetailsId.Equals(m.ItemId) : m.Id == default);
                }


                // Same first-entry rule as the item filter, applied to the inventory.
                if (inputModel.Inventory.Count > 0)
                {

                    var inventoryId = new Guid(inputModel.Inventory.FirstOrDefault().Id);
                    // The empty-Guid fallback again compares the row's own Id rather than the
                    // inventory.
                    inventoryDetails = inventoryDetails.Where(m => !inventoryId.Equals(default(Guid)) ? inventoryId.Equals(m.InventoryId) : m.Id == default);
                }

                // Only the first selected category is used.
                if (inputModel.Categories.Count > 0)
                {

                    var categoryId = new Guid(inputModel.Categories.FirstOrDefault().Id);
                    // Category is read from the related Item, so this condition reaches through
                    // the navigation inside the generated query.
                    inventoryDetails = inventoryDetails.Where(m => !categoryId.Equals(default(Guid)) ? categoryId.Equals(m.Item.CategoryId) : m.Id == default);
                }


                // The price range applies only when PriceType is Purchase; both bounds are
                // inclusive, so PriceFrom 10 and PriceTo 20 keep rows priced exactly 10 and 20.
                if (inputModel.PriceType == EnumValues.PriceType.Purchase)
                {

                    inventoryDetails = inventoryDetails
                                        .Where(m => m.PurchasePrice <= inputModel.PriceTo)
                                        .Where(m => m.PurchasePrice >= inputModel.PriceFrom);
                }

                // Only the ordering by Item.Id runs in the database; AsEnumerable switches
                // everything after it to LINQ to Objects, so grouping, summing and projection
                // happen in memory over every filtered row. GroupBy keeps keys in first-seen
                // order, so groups arrive by item Id, and because the final descending sort by
                // item name is stable, items with equal names keep that Id order.
                var groupedById = inventoryDetails
                        .OrderBy(m => m.Item.Id)
                        .AsEnumerable()
                        .GroupBy(m => new { m.Item.Id, m.InventoryId, m.ItemExpiryDate, m.PurchasePrice })
                        .Select(group =>
                        {
                            // All rows in a group share the key, so the first one supplies the
                            // item name, inventory name and measure units.
                            var firstItem = group.First();
                            // Quantity is the sum over the group: two rows for the same item,
                            // inventory, expiry date and price holding 5 and 3 give one line with
                            // Quantity 8. Each measure unit reports its first default barcode
                            // value, or null when it has none.
                            return new OutputModel
                            {
                                Item = new Core.Shared.KeyValuePair
                                {
                                    Key = group.Key.Id,
                                    Value = firstItem.Item.Name
                                },
                                InventoryName = firstItem.Inventory.Name,
                                ItemExpiryDate = group.Key.ItemExpiryDate,
                                Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                                PurchasePrice = group.Key.PurchasePrice,
                                MeasureUnits = firstItem.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                                {
                                    MeasureUnit = new Core.Shared.KeyValuePair()
                                    {
                                        Key = unit.MeasureUnit.Id,
                                        Value = unit.MeasureUnit.Name,
                                    },
                                    Quantity = unit.Quantity,
                                    Price = unit.Price,
                                    Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                                }).ToList()
                            };
                        })
                        .OrderByDescending(x => x.Item.Value);
            
                // Count enumerates the deferred sequence, which runs the database query and the
                // grouping, and stores the number of groups, not rows, in totalRecord; the paging
                // below enumerates it a second time.
                totalRecord = groupedById.Count();

                // Pages are one-based: page 3 with pageSize 20 skips 40 groups and keeps groups 41
                // to 60. A page of 0 or less gives a non-positive skip, which Enumerable.Skip
                // treats as skipping nothing.
                var paginatedGroupedById = groupedById
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToList();


                // Each group on the page becomes its own successful entry, in the sorted order.
                paginatedGroupedById.ForEach(item =>
                {
                    expiryDateItems.Add(new OutputResult<OutputModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // The single failure entry carries the formatted message and the exception itself;
                // no partial page is returned alongside it.
                expiryDateItems.Add(new OutputResult<OutputModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }

            return expiryDateItems;
        }

        /// <summary>
        /// Lists stock grouped by item, inventory and purchase price, with no expiry filter and
        /// with the purchase price range always applied. Because the expiry date is not part of the
        /// key, rows of one item at one price in one inventory merge across expiry dates, and
        /// ItemExpiryDate is left unset on each line. Like the previous method, it awaits nothing.
        /// </summary>
        public async Task<List<OutputResult<OutputModel>>> GetItemSalesPriceWithExpiryDateAsync(InputModel inputModel, int page, int pageSize)
        {
            // Empty when nothing matches; one entry with IsSucceeded false on error.
            var itemSalesPriceWithExpiryDate = new List<OutputResult<OutputModel>>();

            try
            {
                // Item and Inventory are included so the in-memory projection finds their names on
                // the loaded rows.
                var inventoryDetails = _context.InventoryDetails.AsQueryable()
                    .Include(m => m.Item)
                    .Include(m => m.Inventory)
                    .AsQueryable();

                if (inputModel.Items.Count > 0)
                {
                    // Same first-entry rule and empty-Guid fallback as in
                    // GetCheckItemExpiryDateAsync.
                    var itemId = new Guid(inputModel.Items.FirstOrDefault().Id);
                    inventoryDetails = inventoryDetails.Where(m => !itemId.Equals(default(Guid)) ? itemId.Equals(m.ItemId) : m.Id == default);
                }


                if (inputModel.Inventory.Count > 0)
                {

                    var inventoryId = new Guid(inputModel.Inventory.FirstOrDefault().Id);
                    // Only the first selected inventory is used.
                    inventoryDetails = inventoryDetails.Where(m => !inventoryId.Equals(default(Guid)) ? inventoryId.Equals(m.InventoryId) : m.Id == default);
                }

                if (inputModel.Categories.Count > 0)
                {

                    var categoryId = new Guid(inputModel.Categories.FirstOrDefault().Id);
                    // Only the first selected category is used, matched through the row's Item.
                    inventoryDetails = inventoryDetails.Where(m => !categoryId.Equals(default(Guid)) ? categoryId.Equals(m.Item.CategoryId) : m.Id == default);
                }


                // Unlike GetCheckItemExpiryDateAsync, this range is applied whatever PriceType
                // holds; both bounds are inclusive.
                inventoryDetails = inventoryDetails
                    .Where(m => m.PurchasePrice <= inputModel.PriceTo)
                    .Where(m => m.PurchasePrice >= inputModel.PriceFrom);


                // Grouping runs in memory after AsEnumerable. Example: one item in one inventory
                // at price 12 with two rows of different expiry dates holding 4 and 6 becomes a
                // single line with Quantity 10.
                var groupedById = inventoryDetails
                        .OrderBy(m => m.Item.Id)
                        .AsEnumerable()
                        .GroupBy(m => new { m.Item.Id, m.InventoryId, m.PurchasePrice })
                        .Select(group =>
                        {
                            // Every row in the group shares item, inventory and price, so the
                            // first row supplies the names and units.
                            var firstItem = group.First();
                            return new OutputModel
                            {
                                Item = new Core.Shared.KeyValuePair
                                {
                                    Key = group.Key.Id,
                                    Value = firstItem.Item.Name
                                },
                                InventoryName = firstItem.Inventory.Name,
                                Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                                PurchasePrice = group.Key.PurchasePrice,
                                MeasureUnits = firstItem.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                                {
                                    MeasureUnit = new Core.Shared.KeyValuePair()
                                    {
                                        Key = unit.MeasureUnit.Id,
                                        Value = unit.MeasureUnit.Name,
                                    },
                                    Quantity = unit.Quantity,
                                    Price = unit.Price,
                                    Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                                }).ToList()
                            };
                        })
                        .OrderByDescending(x => x.Item.Value);

                // Number of groups before paging; counting and then paging enumerate the grouped
                // sequence twice.
                totalRecord = groupedById.Count();

                // One-based paging: page 2 with pageSize 10 keeps groups 11 to 20.
                var paginatedGroupedById = groupedById
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToList();

                paginatedGroupedById.ForEach(item =>
                {
                    itemSalesPriceWithExpiryDate.Add(new OutputResult<OutputModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // The whole operation reports one failure entry instead of a page.
                itemSalesPriceWithExpiryDate.Add(new OutputResult<OutputModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }

            return itemSalesPriceWithExpiryDate;
        }

        /// <summary>
        /// In-memory variant of GetCheckItemExpiryDateAsync: the whole InventoryDetails table with
        /// Item and Inventory is loaded first, and every filter then runs with LINQ to Objects,
        /// building a new list after each step. Filters, grouping key, output shape and paging
        /// match the queryable version.
        /// </summary>
        public async Task<List<OutputResult<OutputModel>>> GetCheckItemExpiryDateExcelAsync(InputModel inputModel, int page, int pageSize)
        {
            var expiryDateItems = new List<OutputResult<OutputModel>>();
            
            try
            {
                // This is the only await, and it reads every row regardless of the filters, so
                // memory use grows with the size of the table.
                var inventoryDetails =  await Table
                    .Include(m => m.Item)
                    .Include(m => m.Inventory)
                    .ToListAsync();

                // Same inclusive cut-off on the current local time as the queryable version; null,
                // zero and negative values skip it.
                if (inputModel.NearExpiryDays is > 0)
                {
                    var day =  DateTime.Now.AddDays(inputModel.NearExpiryDays ?? 0);
                    inventoryDetails = inventoryDetails.Where(m => m.ItemExpiryDate <= day).ToList();
                }

                if (inputModel.Items.Count > 0)
                {
                    // Only the first selected item is used; a malformed Id throws and is reported
                    // by the catch.
                    var inventoryDetailsId = new Guid(inputModel.Items.FirstOrDefault().Id);
                    // An empty parsed Guid falls back to comparing each row's own Id with the
                    // empty Guid.
                    inventoryDetails = inventoryDetails.Where(m => !inventoryDetailsId.Equals(default(Guid)) ? inventoryDetailsId.Equals(m.ItemId) : m.Id == default).ToList();
                }


                if (inputModel.Inventory.Count > 0)
                {
                    var inventoryId = new Guid(inputModel.Inventory.FirstOrDefault().Id);
                    // Same first-entry rule and fallback, applied to the inventory.
                    inventoryDetails = inventoryDetails.Where(m => !inventoryId.Equals(default(Guid)) ? inventoryId.Equals(m.InventoryId) : m.Id == default).ToList();
                }

                if (inputModel.Categories.Count > 0)
                {
                    var categoryId = new Guid(inputModel.Categories.FirstOrDefault().Id);
                    // This in-memory filter reads CategoryId from the Item loaded by the Include
                    // above.
                    inventoryDetails = inventoryDetails.Where(m => !categoryId.Equals(default(Guid)) ? categoryId.Equals(m.Item.CategoryId) : m.Id == default).ToList();
                }


                // As in the queryable version, the inclusive price range applies only when
                // PriceType is Purchase.
                if (inputModel.PriceType == EnumValues.PriceType.Purchase)
                {
                    inventoryDetails = inventoryDetails
                                        .Where(m => m.PurchasePrice <= inputModel.PriceTo)
                                        .Where(m => m.PurchasePrice >= inputModel.PriceFrom).ToList();
                }

                // OrderBy is stable and GroupBy keeps first-seen key order, so groups come out by
                // item Id before the final name sort; ToList materialises the projected lines
                // once, so the count and paging below only re-sort that list rather than regroup
                // the rows.
                var groupedById = inventoryDetails
                    .OrderBy(m => m.Item.Id)
                    .GroupBy(m => new
                    {
                        m.Item.Id,
                        m.InventoryId,
                        m.ItemExpiryDate,
                        m.PurchasePrice
                    })
                    .Select(group =>
                    {
                        // First row of the group supplies the item, inventory and measure unit
                        // details.
                        var firstItem = group.First();
                        return new OutputModel
                        {
                            Item = new Core.Shared.KeyValuePair
                            {
                                Key = group.Key.Id,
                                Value = firstItem.Item.Name
                            },
                            InventoryName = firstItem.Inventory.Name,
                            ItemExpiryDate = group.Key.ItemExpiryDate,
                            Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                            PurchasePrice = group.Key.PurchasePrice,
                            MeasureUnits = firstItem.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                            {
                                MeasureUnit = new Core.Shared.KeyValuePair()
                                {
                                    Key = unit.MeasureUnit.Id,
                                    Value = unit.MeasureUnit.Name,
                                },
                                Quantity = unit.Quantity,
                                Price = unit.Price,
                                Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                            }).ToList()
                        };
                    })
                    .ToList()
                    .OrderByDescending(x => x.Item.Value);

                // Number of groups before paging, stored in totalRecord.
                totalRecord = groupedById.Count();

                // One-based paging over the sorted groups.
                var paginatedGroupedById = groupedById
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToList();

                paginatedGroupedById.ForEach(item =>
                {
                    expiryDateItems.Add(new OutputResult<OutputModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // Any failure, including loading the table, yields one failed entry.
                expiryDateItems.Add(new OutputResult<OutputModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }

            return expiryDateItems;
        }

        /// <summary>
        /// In-memory variant of GetItemSalesPriceWithExpiryDateAsync: loads the whole table with
        /// Item and Inventory, filters by the first selected item, inventory and category, always
        /// applies the inclusive purchase price range, and groups by item, inventory and purchase
        /// price, so expiry dates merge and ItemExpiryDate stays unset.
        /// </summary>
        public async Task<List<OutputResult<OutputModel>>> GetItemSalesPriceWithExpiryDateExcelAsync(InputModel inputModel, int page, int pageSize)
        {
            var itemSalesPriceWithExpiryDate = new List<OutputResult<OutputModel>>();

            try
            {
                // Reads every row before any filter is applied; this is the only await.
                var inventoryDetails = await Table
                    .Include(m => m.Item)
                    .Include(m => m.Inventory)
                    .ToListAsync();

                if (inputModel.Items.Count > 0)
                {
                    var itemId = new Guid(inputModel.Items.FirstOrDefault().Id);
                    // Same empty-Guid fallback to the row's own Id as the other listings.
                    inventoryDetails = inventoryDetails.Where(m => !itemId.Equals(default(Guid)) ? itemId.Equals(m.ItemId) : m.Id == default).ToList();
                }


                if (inputModel.Inventory.Count > 0)
                {
                    var inventoryId = new Guid(inputModel.Inventory.FirstOrDefault().Id);
                    // Only the first selected inventory is used.
                    inventoryDetails = inventoryDetails.Where(m => !inventoryId.Equals(default(Guid)) ? inventoryId.Equals(m.InventoryId) : m.Id == default).ToList();
                }

                if (inputModel.Categories.Count > 0)
                {
                    var categoryId = new Guid(inputModel.Categories.FirstOrDefault().Id);
                    // Relies on the Item loaded by the Include to read CategoryId.
                    inventoryDetails = inventoryDetails.Where(m => !categoryId.Equals(default(Guid)) ? categoryId.Equals(m.Item.CategoryId) : m.Id == default).ToList();
                }


                // Both bounds are inclusive, and this range does not depend on PriceType.
                inventoryDetails = inventoryDetails
                    .Where(m => m.PurchasePrice <= inputModel.PriceTo)
                    .Where(m => m.PurchasePrice >= inputModel.PriceFrom)
                    .ToList();

                // Example: rows for one item in one inventory at price 7 holding 2, 3 and 5 with
                // three different expiry dates collapse into one line with Quantity 10.
                var groupedById = inventoryDetails
                    .OrderBy(m => m.Item.Id)
                    .GroupBy(m => new
                    {
                        m.Item.Id,
                        m.InventoryId,
                        m.PurchasePrice
                    })
                    .Select(group =>
                    {
                        // All rows in the group share item, inventory and price, so the first
                        // supplies names and units.
                        var firstItem = group.First();
                        return new OutputModel
                        {
                            Item = new Core.Shared.KeyValuePair
                            {
                                Key = group.Key.Id,
                                Value = firstItem.Item.Name
                            },
                            PurchasePrice = group.Key.PurchasePrice,
                            InventoryName = firstItem.Inventory.Name,
                            Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                            MeasureUnits = firstItem.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                            {
                                MeasureUnit = new Core.Shared.KeyValuePair()
                                {
                                    Key = unit.MeasureUnit.Id,
                                    Value = unit.MeasureUnit.Name,
                                },
                                Quantity = unit.Quantity,
                                Price = unit.Price,
                                Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                            }).ToList()
                        };
                    })
                    .ToList()
                    .OrderByDescending(x => x.Item.Value);

                // Group count before paging.
                totalRecord = groupedById.Count();

                // One-based paging: page 1 keeps the first pageSize groups.
                var paginatedGroupedById = groupedById
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToList();

                paginatedGroupedById.ForEach(item =>
                {
                    itemSalesPriceWithExpiryDate.Add(new OutputResult<OutputModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // Errors yield a single failed entry.
                itemSalesPriceWithExpiryDate.Add(new OutputResult<OutputModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }

            return itemSalesPriceWithExpiryDate;
        }

        /// <summary>
        /// Lists items whose total available quantity, summed over all their rows in every
        /// inventory, is at most QuantityTo, optionally limited to the first selected item and
        /// category. Unlike the expiry listings, grouping, summing and paging stay on the
        /// IQueryable, and the page is awaited with ToListAsync.
        /// </summary>
        public async Task<List<OutputResult<ItemNearFinishModel>>> GetNearFinishItemAsync(FilterNearFinishModel filterModel, int page, int pageSize)
        {
            // Empty when no item qualifies; one failed entry on error.
            var ItemNearFinshOutput = new List<OutputResult<ItemNearFinishModel>>();
            try
            {
                // The includes reach from the row through Item to its measure units and each
                // unit's MeasureUnit, the data the projection reads.
                var inventoryDetails = _context.InventoryDetails.AsQueryable()
                    .Include(m => m.Item)
                    .ThenInclude(m => m.ItemMeasureUnits)
                    .ThenInclude(m => m.MeasureUnit)
                    .AsQueryable();

                if (filterModel.Items.Count > 0)
                {
                    var itemId = new Guid(filterModel.Items.FirstOrDefault().Id);
                    // Unlike the expiry listings, an empty parsed Guid is compared as it is, with
                    // no fallback to the row's own Id.
                    inventoryDetails = inventoryDetails.Where(m => itemId.Equals(m.ItemId));
                }

                if (filterModel.Categories.Count > 0)
                {
                    var categoryId = new Guid(filterModel.Categories.FirstOrDefault().Id);
                    // Only the first selected category is used, read from the row's Item.
                    inventoryDetails = inventoryDetails.Where(m => categoryId.Equals(m.Item.CategoryId));
                }

                // SortByPrice true orders rows by SalePrice descending, false ascending, and null
                // leaves them unordered; this ordering comes before the Item.Id ordering and
                // grouping below.
                if (filterModel.SortByPrice.HasValue)
                {
                    if (filterModel.SortByPrice.Value)
                    {
                        inventoryDetails = inventoryDetails.OrderByDescending(m => m.SalePrice);
                    }
                    else
                    {
                        inventoryDetails = inventoryDetails.OrderBy(m => m.SalePrice);
                    }
                }

                // Rows are grouped per item and a group is kept when its summed AvailableQuantity
                // is at most QuantityTo: with QuantityTo 10, totals of 9 are kept and 11 dropped,
                // and with 0 only items summing to zero or less remain. BaseMeasureUnitId is the
                // first main unit's MeasureUnitId or the default value when none is marked, and
                // IsDefault is true exactly when the unit has a non-null default barcode.
                var groupedById = inventoryDetails
                        .OrderBy(m => m.Item.Id)
                        .GroupBy(m => m.Item)
                        .Where(group => group.Sum(g => g.AvailableQuantity) <= filterModel.QuantityTo )
                        .Select(group => new ItemNearFinishModel
                        {
                            Item = new Core.Shared.KeyValuePair
                            {
                                Key = group.Key.Id,
                                Value = group.Key.Name
                            },
                            Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                            BaseMeasureUnitId = group.Select(g => g.Item)
                                .FirstOrDefault().ItemMeasureUnits
                                    .Where(c => c.IsMainUnit)
                                        .Select(c => c.MeasureUnitId)
                                            .FirstOrDefault(),

                            MeasureUnits = group.Select(g => g.Item)
                                .FirstOrDefault().ItemMeasureUnits
                                    .Select(unit => new ItemUnitsModel
                                    {
                                        Unit = new Core.Shared.KeyValuePair()
                                        {
                                            Key = unit.MeasureUnit.Id,
                                            Value = unit.MeasureUnit.Name
                                        },
                                        Avaliable = unit.Quantity,
                                        Price = unit.Price,
                                        Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                                        IsDefault = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != null ? true : false
                                    })
                                    .ToList()
                        });

                // Counts the qualifying items before paging and stores that in totalRecord; this
                // runs as a separate query from the page fetch below.
                totalRecord = groupedById.Count();

                // Sorts by the first character of the item name, descending, mapping a null or
                // empty name to 0 so such items come after named ones; items sharing a first
                // letter have no further defined order. Example: names starting with 'b', 'a' and
                // an empty name come out in that order, then one-based paging applies.
                var paginatedGroupedById = await groupedById.OrderByDescending(x => 
                    String.IsNullOrEmpty(x.Item.Value)
                    ? 0
                    : x.Item.Value[0])
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToListAsync();

                // Each item on the page becomes one successful entry.
                paginatedGroupedById.ForEach(item =>
                {
                    ItemNearFinshOutput.Add(new OutputResult<ItemNearFinishModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // A failed translation or query lands here as one failed entry.
                ItemNearFinshOutput.Add(new OutputResult<ItemNearFinishModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }
            
            return ItemNearFinshOutput;
        }
        /// <summary>
        /// In-memory variant of GetNearFinishItemAsync: the whole table with Item, measure units
        /// and MeasureUnit is loaded, then filtered, grouped, counted, sorted and paged with LINQ
        /// to Objects under the same rules.
        /// </summary>
        public async Task<List<OutputResult<ItemNearFinishModel>>> GetNearFinishItemExcelAsync(FilterNearFinishModel filterModel, int page, int pageSize)
        {
            var ItemNearFinshOutput = new List<OutputResult<ItemNearFinishModel>>();
            try
            {
                // Reads every row before filtering; this is the only await in the method.
                var inventoryDetails = await Table
                    .Include(m => m.Item)
                    .ThenInclude(m => m.ItemMeasureUnits)
                    .ThenInclude(m => m.MeasureUnit)
                    .ToListAsync();

                if (filterModel.Items.Count > 0)
                {
                    var itemId = new Guid(filterModel.Items.FirstOrDefault().Id);
                    // Only the first selected item is used, with no empty-Guid fallback.
                    inventoryDetails = inventoryDetails.Where(m => itemId.Equals(m.ItemId)).ToList();
                }

                if (filterModel.Categories.Count > 0)
                {
                    var categoryId = new Guid(filterModel.Categories.FirstOrDefault().Id);
                    // Only the first selected category is used.
                    inventoryDetails = inventoryDetails.Where(m => categoryId.Equals(m.Item.CategoryId)).ToList();
                }

                // Enumerable ordering is stable, so the SalePrice order set here becomes the row
                // order within each Item.Id when OrderBy runs next.
                if (filterModel.SortByPrice.HasValue)
                {
                    if (filterModel.SortByPrice.Value)
                    {
                        inventoryDetails = inventoryDetails.OrderByDescending(m => m.SalePrice).ToList();
                    }
                    else
                    {
                        inventoryDetails = inventoryDetails.OrderBy(m => m.SalePrice).ToList();
                    }
                }

                // GroupBy on m.Item uses the Item type's equality to decide which rows share a
                // group; groups are kept under the same at-most-QuantityTo rule as the queryable
                // version.
                var groupedById = inventoryDetails
                    .OrderBy(m => m.Item.Id)
                    .GroupBy(m => m.Item)
                    .Where(group => group.Sum(g => g.AvailableQuantity) <= filterModel.QuantityTo)
                    .Select(group => new ItemNearFinishModel
                    {
                        Item = new Core.Shared.KeyValuePair
                        {
                            Key = group.Key.Id,
                            Value = group.Key.Name
                        },
                        Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                        BaseMeasureUnitId = group.Select(g => g.Item)
                            .FirstOrDefault().ItemMeasureUnits
                                .Where(c => c.IsMainUnit)
                                    .Select(c => c.MeasureUnitId)
                                        .FirstOrDefault(),

                        MeasureUnits = group.Select(g => g.Item)
                            .FirstOrDefault().ItemMeasureUnits
                                .Select(unit => new ItemUnitsModel
                                {
                                    Unit = new Core.Shared.KeyValuePair()
                                    {
                                        Key = unit.MeasureUnit.Id,
                                        Value = unit.MeasureUnit.Name
                                    },
                                    Avaliable = unit.Quantity,
                                    Price = unit.Price,
                                    Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                                    IsDefault = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != null ? true : false
                                })
                                .ToList()
                    });


                // Count runs the deferred grouping once, and the sort and paging below run it
                // again.
                totalRecord = groupedById.Count();

                // Same first-letter descending sort, empty names last, and one-based paging as
                // GetNearFinishItemAsync, done here in memory.
                var paginatedGroupedById = groupedById.OrderByDescending(x => 
                    String.IsNullOrEmpty(x.Item.Value)
                    ? 0
                    : x.Item.Value[0])
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToList();

                // Each item on the page becomes one successful entry.
                paginatedGroupedById.ForEach(item =>
                {
                    ItemNearFinshOutput.Add(new OutputResult<ItemNearFinishModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // Errors, including loading the table, yield one failed entry.
                ItemNearFinshOutput.Add(new OutputResult<ItemNearFinishModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }

            return ItemNearFinshOutput;
        }

        /// <summary>
        /// Lists per-item quantities and unit prices. As in the other listings, paging is applied
        /// to the grouped items, not to stock rows.
        /// </summary>
        public async Task<List<OutputResult<InventoriesPriceModel>>> GetItemSalesPriceAsync(InputModel inputModel, int page, int pageSize)
        {
            // Empty when no item matches; one failed entry on error. The method awaits nothing, so
            // it runs synchronously.
            var itemSalesPriceWithExpiryDate = new List<OutputResult<InventoriesPriceModel>>();

            try
            {

                // Assigned the finished filter query below; the grouping reads from this variable.
                IQueryable<InventoryDetail>? inventoryDetails = null;

                // The filters are built up on this separate variable, with Item and Inventory
                // included.
                var silver = _context.InventoryDetails.AsQueryable()
                    .Include(m => m.Item)
                    .Include(m => m.Inventory)
                    .AsQueryable();

                if (inputModel.Items.Count > 0)
                {
                    var itemId = new Guid(inputModel.Items.FirstOrDefault().Id);
                    // Same first-entry rule and empty-Guid fallback to the row's own Id as the
                    // expiry listings.
                    silver = silver.Where(m => !itemId.Equals(default(Guid)) ? itemId.Equals(m.ItemId) : m.Id == default);
                }


                if (inputModel.Inventory.Count > 0)
                {

                    var inventoryId = new Guid(inputModel.Inventory.FirstOrDefault().Id);
                    // Only the first selected inventory is used.
                    silver = silver.Where(m => !inventoryId.Equals(default(Guid)) ? inventoryId.Equals(m.InventoryId) : m.Id == default);
                }

                if (inputModel.Categories.Count > 0)
                {

                    var categoryId = new Guid(inputModel.Categories.FirstOrDefault().Id);
                    // Only the first selected category is used, read through the row's Item.
                    silver = silver.Where(m => !categoryId.Equals(default(Guid)) ? categoryId.Equals(m.Item.CategoryId) : m.Id == default);
                }


                // Ordering by CreatedDate sets the order of stock rows before grouping.
                silver = silver.OrderBy(m => m.CreatedDate);


                inventoryDetails = silver;

                // This groups the matching rows by item and adds up AvailableQuantity.
                var groupedById = inventoryDetails
                        .OrderBy(m => m.Item.Name)
                        .GroupBy(m => m.Item)
                        .Select(group => new InventoriesPriceModel
                        {
                            Item = new Core.Shared.KeyValuePair
                            {
                                Key = group.Key.Id,
                                Value = group.Key.Name
                            },
                            Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                            BaseMeasureUnitId = group.Select(g => g.Item)
                                .FirstOrDefault().ItemMeasureUnits
                                    .Where(c => c.IsMainUnit)
                                        .Select(c => c.MeasureUnitId)
                                            .FirstOrDefault(),
                            MeasureUnits = group.Select(g => g.Item)
                                .FirstOrDefault().ItemMeasureUnits
                                    .Select(unit => new ItemUnitsModel
                                    {
                                        Unit = new Core.Shared.KeyValuePair()
                                        {
                                            Key = unit.MeasureUnit.Id,
                                            Value = unit.MeasureUnit.Name
                                        },
                                        Avaliable = unit.Quantity,
                                        Price = unit.Price,
                                        Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                                        IsDefault = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != null ? true : false
                                    })
                                    .ToList()
                        });


                // `totalRecord` here is the number of matching items, before paging.
                totalRecord = groupedById.Count();

                // The result is sorted by the first letter of the item name, descending, with
                // empty names last, then paged by item.
                var paginatedGroupedById =  groupedById.OrderByDescending(x => 
                    String.IsNullOrEmpty(x.Item.Value)
                    ? 0
                    : x.Item.Value[0])
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize)
                    .ToList();



                // No price or quantity filter applies in this method, so every matching item on
                // the page becomes a successful entry.
                paginatedGroupedById.ForEach(item =>
                {
                    itemSalesPriceWithExpiryDate.Add(new OutputResult<InventoriesPriceModel>
                    {
                        IsSucceeded = true,
                        Result = item
                    });
                });
            }
            catch (Exception ex)
            {
                // One failed entry replaces the page on any error.
                itemSalesPriceWithExpiryDate.Add(new OutputResult<InventoriesPriceModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                });
            }

            return itemSalesPriceWithExpiryDate;
        }

        /// <summary>
        /// Loads one stock row by Id with its invoice, item, units, default barcodes and inventory,
        /// and returns it as a sale line, or null when no row has that Id. There is no try/catch,
        /// so exceptions reach the caller, unlike in the listing methods.
        /// </summary>
        public async Task<SalesModel> GetItemAllUnitsWithBarcodeInventAsync(Guid itemInventoryId)
        {
            SalesModel salesModel = null;


            // AsNoTracking keeps the loaded graph out of the change tracker, and the filtered
            // include loads only barcodes marked IsDefault for each unit.
            var inventoryDetail =  await _context.InventoryDetails
                .AsNoTracking()
                .Include(m => m.Invoice)
                .Include(m => m.Item)
                .ThenInclude(m => m.ItemMeasureUnits)
                .ThenInclude(m => m.BarcodesV2.Where(b => b.IsDefault == true))
                .Include(m => m.Inventory)
                .FirstOrDefaultAsync(m => m.Id == itemInventoryId);

            // A missing row leaves salesModel null.
            if (inventoryDetail != null)
            {
                // The sales price is the invoice's total cost after discount divided by its total
                // quantity, an average per unit over the whole invoice, and the row's own
                // SalePrice is not used. Example: 500 over 20 units gives 25.
                var salesPrice = inventoryDetail.Invoice.TotalCostAfterDiscount
                    / inventoryDetail.Invoice.TotalQuantity;
                // BarCode comes from the first unit with a positive Quantity, taking its first
                // default barcode value, which is null when that unit has none even if a later
                // unit has one. Units lists only units with positive Quantity, with IsDefualt true
                // when the unit has a default barcode value; BaseMeasureUnitId is the first main
                // unit's id, or the default value when none is marked.
                salesModel = new SalesModel
                {                  
                    AvailableQuantity = inventoryDetail.AvailableQuantity.TrimDecimal(),
                    InventoryId = inventoryDetail.InventoryId,
                    ItemId = inventoryDetail.ItemId,
                    ItemName = inventoryDetail.Item.Name,
                    BarCode = inventoryDetail.Item.ItemMeasureUnits
                            .Where(unit => unit.Quantity > 0)
                                .Select(bills => bills.BarcodesV2.Where(code => code.IsDefault)
                                        .Select(b => b.Value).FirstOrDefault())
                                        .FirstOrDefault(),

                    ExpiryDate = inventoryDetail.ItemExpiryDate,
                    PurchasePrice = inventoryDetail.PurchasePrice,
                    SalesPrice = salesPrice,
                    Units = inventoryDetail.Item.ItemMeasureUnits.Where(unit => unit.Quantity > 0).Select(unit => new ItemUnitsModel
                    {
                        Unit = new Core.Shared.KeyValuePair
                        {
                            Key = unit.MeasureUnit.Id,
                            Value = unit.MeasureUnit.Name
                        },
                        Avaliable = unit.Quantity,
                        Price = unit.Price,
                        Barcodes =  unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).ToList(),
                        IsDefualt = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != default ? true : false
                    })
                    .ToList(),
                    BaseMeasureUnitId = inventoryDetail.Item.ItemMeasureUnits.Where(c => c.IsMainUnit).Select(c => c.MeasureUnitId).FirstOrDefault()
                };
            }

            return salesModel;
        }

        /// <summary>
        /// Returns quantity and purchase price from a single row for the given inventory and item,
        /// or null when none exists. With several matching rows no order is given, so which row
        /// comes back is up to the database, and its quantity is that row's alone, not a total.
        /// </summary>
        public async Task<TotalItemQuantity> GetInventoryDetailItemAsync(Guid inventoryId, Guid itemId)
        {
            // Select projects straight to TotalItemQuantity, so EF Core ignores the Include calls
            // for this query shape.
            var paginatedGroupedById = await Table
            .Where(m => m.InventoryId == inventoryId && m.ItemId == itemId)
            .Include(m => m.Item)
            .Include(m => m.Inventory)
            .Select(azz => new TotalItemQuantity
            {
                InventoryId = azz.Inventory.Id,
                ItemId = azz.Item.Id,
                PurchasePrice = azz.PurchasePrice,
                Quantity = azz.AvailableQuantity
            })
            .FirstOrDefaultAsync();


            return paginatedGroupedById;

        }

        /// <summary>
        /// Returns every row for the inventory and item, one entry per row with its expiry date and
        /// row Id, or an empty list when none match; quantities are not summed.
        /// </summary>
        public async Task<List<TotalItemQuantity>> GetInventoryDetailItemV2Async(Guid inventoryId, Guid itemId)
        {
            var inventoryDetails = await Table
            .Where(m => m.InventoryId == inventoryId && m.ItemId == itemId)
            .Include(m => m.Item)
            .Include(m => m.Inventory)
            .Select(inventoryDetails => new TotalItemQuantity
            {
                InventoryId = inventoryDetails.Inventory.Id,
                ItemId = inventoryDetails.Item.Id,
                PurchasePrice = inventoryDetails.PurchasePrice,
                Quantity = inventoryDetails.AvailableQuantity,
                ItemExpiryDate = inventoryDetails.ItemExpiryDate,
                InventoryDetailId = inventoryDetails.Id
            })
            .ToListAsync();

            return inventoryDetails;
        }

        /// <summary>
        /// Returns the barcode values of the default measure unit of the row's item, with those
        /// marked IsDefault first. The list is empty when the row is missing, no unit is flagged
        /// IsDefaultMeasureUnit, or that unit has no barcodes.
        /// </summary>
        public async Task<List<string>> GetDefaultBarcodeForItemAsync(Guid itemInventoryId)
        {

            List<string> data = new();

            var inventoryDetailSummary = await _context.InventoryDetails
                .AsNoTracking()
                .Include(m => m.Item)
                .ThenInclude(m => m.ItemMeasureUnits)
                .FirstOrDefaultAsync(m => m.Id == itemInventoryId);

            if (inventoryDetailSummary != null)
            {
                // The null-conditional covers a row without a loaded Item; when several units are
                // flagged, the first one wins.
                var defaultItemMeasureUnit = inventoryDetailSummary.Item?.ItemMeasureUnits
                    .FirstOrDefault(m => m.IsDefaultMeasureUnit);

                if (defaultItemMeasureUnit != null)
                {
                    // Barcodes are read in a second query by unit id, so both default and
                    // non-default values come back here.
                    var barcodeEntities = await _context.Barcodes
                        .AsNoTracking()
                        .Where(m => m.ItemMeasureUnitId == defaultItemMeasureUnit.Id)
                        .ToListAsync();

                    if (barcodeEntities.Count > 0)
                    {
                        // OrderByDescending on a bool puts true before false, so default barcodes
                        // lead; the rest keep the order the query returned.
                        data =
                            barcodeEntities.OrderByDescending(m => m.IsDefault).Select(m => m.Value).ToList();
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Returns the first unit of the row's item that has a positive Quantity and a default
        /// barcode value, or null when the row is missing or no unit qualifies.
        /// </summary>
        public async Task<ItemUnitsModel> GetItemBarcodeUnitAsync(Guid itemInventoryDetailId)
        {

            ItemUnitsModel unitsModel = null;


            // Same graph as GetItemAllUnitsWithBarcodeInventAsync, with only IsDefault barcodes
            // loaded per unit.
            var inventoryDetail = await _context.InventoryDetails
                .AsNoTracking()
                .Include(m => m.Invoice)
                .Include(m => m.Item)
                .ThenInclude(m => m.ItemMeasureUnits)
                .ThenInclude(m => m.BarcodesV2.Where(b => b.IsDefault == true))
                .Include(m => m.Inventory)
                .FirstOrDefaultAsync(m => m.Id == itemInventoryDetailId);

            if (inventoryDetail != null)
            {

                // Units without a default barcode value are filtered out before the projection, so
                // the IsDefault flag on the returned model is always true.
                unitsModel = inventoryDetail.Item.ItemMeasureUnits.Where(unit => unit.Quantity > 0)
                                .Where(unit => unit.BarcodesV2
                                .Where(b => b.IsDefault).Select(c => c.Value)
                                .FirstOrDefault() != default).Select(bill => new ItemUnitsModel
                                {                                    
                                    Unit = new Core.Shared.KeyValuePair()
                                    {
                                        Key = bill.MeasureUnit.Id,
                                        Value = bill.MeasureUnit.Name,
                                    },
                                    Avaliable = bill.Quantity,
                                    Price = bill.Price,
                                    Barcode = bill.BarcodesV2
                                        .Where(b => b.IsDefault)
                                        .Select(c => c.Value)
                                        .FirstOrDefault(),
                                    IsDefault = bill.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != default ? true : false
                                })
                                .FirstOrDefault();

            }

        return unitsModel;
        }

        /// <summary>
        /// Finds up to 20 stock rows of other items that could stand in for the given item, then
        /// adds rows from a low-stock pass. A row qualifies when its item has the requested measure
        /// unit with a default barcode, SalePrice and AvailableQuantity are positive, CreatedDate
        /// is not in the future, and expiry is more than three months away.
        /// </summary>
        public async Task<List<SalesModel>> GetSearchAlternativeItemsAsync(AlternativeDrugModel alternativeItemModel)
        {
            var measureUnitId = alternativeItemModel.MeasureUnitId;
            var itemId = alternativeItemModel.ItemId;
            var barcode = alternativeItemModel.Barcode;
            var inventoryId = alternativeItemModel.InventoryId;
            var searchItemNameOrBarcode = alternativeItemModel.SearchItemNameOrBarcode;

            List<SalesModel> alternativeItems = new();

            // All conditions form one database query that only runs at the awaits and ToList
            // below. Example: a row expiring two months from now is excluded. The unit conditions
            // look for the item's unit with the requested MeasureUnitId and require that unit's
            // first default barcode to be non-null.
            var items = _context.InventoryDetails.AsQueryable()
                .Include(m => m.Invoice)
                .Include(m => m.Item)
                .ThenInclude(m => m.ItemMeasureUnits)
                .ThenInclude(m => m.BarcodesV2.Where(b => b.IsDefault == true))
                .Include(m => m.Inventory)
                .Where(m => m.ItemId != itemId)
                .Where(m => m.SalePrice > 0)
                .Where(m => m.CreatedDate <= DateTime.Now)
                .Where(m => m.AvailableQuantity > 0)
                .Where(m => m.ItemExpiryDate > DateTime.Now.AddMonths(3))
                .Where(m => m.Item.ItemMeasureUnits
                    .Where(unit => unit.MeasureUnitId == measureUnitId).Select(c => c.MeasureUnitId).FirstOrDefault() == measureUnitId)
                .Where(m => m.Item.ItemMeasureUnits
                        .Where(unit => unit.MeasureUnitId == measureUnitId)
                        .Select(unit => unit.BarcodesV2
                            .Where(b => b.IsDefault == true).Select(c => c.Value).FirstOrDefault())
                    .FirstOrDefault() != default);

            // An empty search string still enters this branch; only null skips it.
            if (searchItemNameOrBarcode != null &&
                searchItemNameOrBarcode != default)
            {
                // Excludes rows whose own Barcode equals the request's Barcode, then keeps rows
                // whose item name contains the search text or any of whose units has a barcode
                // equal to it exactly.
                items = items.Where(item => item.Barcode != barcode && (item.Item.Name.Contains(searchItemNameOrBarcode) || item.Item.Name.StartsWith(searchItemNameOrBarcode) ||
                                           item.Item.Name.EndsWith(searchItemNameOrBarcode) || item.Item.ItemMeasureUnits
                                           .Where(unit => unit.BarcodesV2.Any(b => b.Value == searchItemNameOrBarcode)).Any()));
            }


            // Oldest rows by CreatedDate come first, so the 20-row cap keeps the earliest stocked
            // rows; SalesPrice is each row's invoice cost after discount divided by the invoice's
            // total quantity.
            var alternativeInventoryItems = await items.OrderBy(m => m.CreatedDate)
                .Take(20)
                .Select(m => new SalesModel
                {
                    AvailableQuantity = m.AvailableQuantity.TrimDecimal(),
                    InventoryId = m.InventoryId,
                    ItemId = m.ItemId,
                    ItemName = m.Item.Name,
                    BarCode = m.Item.ItemMeasureUnits
                            .Where(unit => unit.Quantity > 0)
                                .Select(bills => bills.BarcodesV2.Where(code => code.IsDefault)
                                        .Select(b => b.Value).FirstOrDefault())
                                        .FirstOrDefault(),

                    ExpiryDate = m.ItemExpiryDate,
                    PurchasePrice = m.PurchasePrice,
                    SalesPrice = m.Invoice.TotalCostAfterDiscount / m.Invoice.TotalQuantity,
                    Units = m.Item.ItemMeasureUnits.Where(unit => unit.Quantity > 0).Select(unit => new ItemUnitsModel
                    {
                        Unit = new Core.Shared.KeyValuePair
                        {
                            Key = unit.MeasureUnit.Id,
                            Value = unit.MeasureUnit.Name
                        },
                        Avaliable = unit.Quantity,
                        Price = unit.Price,
                        Barcodes = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).ToList(),
                        IsDefualt = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != default ? true : false
                    })
                    .ToList(),
                    BaseMeasureUnitId = m.Item.ItemMeasureUnits.Where(c => c.IsMainUnit).Select(c => c.MeasureUnitId).FirstOrDefault()

                })
                .ToListAsync();


            // The first batch is kept; the low-stock batch below is appended to it.
            alternativeItems.AddRange(alternativeInventoryItems);

            // QuantityTo 0 asks the low-stock listing for items whose total available quantity is
            // zero or less.
            FilterNearFinishModel filterModel = new()
            {
                QuantityTo = 0
            };

            // Requests the first 20 low-stock items; only whether any entry succeeded is used, and
            // the call also overwrites totalRecord.
            var alternativeItemsNearFinish = await GetNearFinishItemAsync(filterModel, 1, 20);

            // An empty list, as when no item qualifies, and a single failed entry both skip this
            // branch.
            if(alternativeItemsNearFinish.Where(m => m.IsSucceeded).Any())
            {
                // Reuses the filtered query with an added AvailableQuantity at-most-QuantityTo
                // condition and runs it synchronously with ToList.
                var nearFinishItems = items
                    .Where(m => m.AvailableQuantity <= filterModel.QuantityTo)
                    .OrderBy(m => m.CreatedDate)
                .Take(20)
                .Select(m => new SalesModel
                {
                    AvailableQuantity = m.AvailableQuantity.TrimDecimal(),
                    InventoryId = m.InventoryId,
                    ItemId = m.ItemId,
                    ItemName = m.Item.Name,
                    BarCode = m.Item.ItemMeasureUnits
                            .Where(unit => unit.Quantity > 0)
                                .Select(bills => bills.BarcodesV2.Where(code => code.IsDefault)
                                        .Select(b => b.Value).FirstOrDefault())
                                        .FirstOrDefault(),

                    ExpiryDate = m.ItemExpiryDate,
                    PurchasePrice = m.PurchasePrice,
                    SalesPrice = m.Invoice.TotalCostAfterDiscount / m.Invoice.TotalQuantity,
                    Units = m.Item.ItemMeasureUnits.Where(unit => unit.Quantity > 0)
                    .Select(unit => new ItemUnitsModel
                    {
                        Unit = new Core.Shared.KeyValuePair
                        {
                            Key = unit.MeasureUnit.Id,
                            Value = unit.MeasureUnit.Name
                        },
                        Avaliable = unit.Quantity,
                        Price = unit.Price,
                        Barcodes = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).ToList(),
                        IsDefualt = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault() != default ? true : false
                    })
                    .ToList(),
                    BaseMeasureUnitId = m.Item.ItemMeasureUnits.Where(c => c.IsMainUnit).Select(c => c.MeasureUnitId).FirstOrDefault()

                })
                .ToList();

                alternativeItems.AddRange(nearFinishItems);
            }

            // Both batches are merged and sorted by item name descending.
            return alternativeItems.OrderByDescending(m => m.ItemName).ToList();
        }

        /// <summary>
        /// Looks for an open stock row of the given item in the given inventory created at or after
        /// the request's CreatedDate and returns its details for validation, or a failed result
        /// naming the item when none exists.
        /// </summary>
        public async Task<OutputResult<OutputModel>> ValidateAlternativeItemV3Async(CustomDamageModelV3 customDamageModel)
        {
            OutputResult<OutputModel> output = null;
            OutputModel outputModel = null;

            try
            {
                // IsDone false limits the search to rows not flagged done, and CreatedDate is
                // compared inclusively.
                var inventoryDetailItem = _context.InventoryDetails
                    .Where(m => m.InventoryId == customDamageModel.InventoryId && m.ItemId == customDamageModel.ItemId)
                                        .Where(m => m.CreatedDate >= customDamageModel.CreatedDate)
                                        .Where(m => m.IsDone == false);

                // Price and barcode filters apply only when the chosen unit is the base unit; for
                // any other unit, any open row of the item qualifies.
                if(customDamageModel.BaseMeasurementId == customDamageModel.MeasureUnitId)
                {
                    // A default FirstUnitPrice means no price was given and leaves SalePrice
                    // unfiltered.
                    if (customDamageModel.FirstUnitPrice != default)
                        inventoryDetailItem = inventoryDetailItem.Where(m => m.SalePrice == customDamageModel.FirstUnitPrice);

                    // Matches against the row's own Barcodes collection, not the units'
                    // BarcodesV2.
                    if (!string.IsNullOrEmpty(customDamageModel.Barcode))
                        inventoryDetailItem = inventoryDetailItem.Where(detail => detail.Barcodes.Any(x => x.Value == customDamageModel.Barcode));
                }

                // Projects each candidate in the database; BaseUnitRatio is the BaseMainUnitRatio
                // of whichever unit the query returns first, as no order is given, and IsParcode
                // is true when any unit has at least one barcode. Ordering by InventoryDetailId
                // and taking the first picks the row with the lowest Id as the database sorts it.
                var billValidationItem = await inventoryDetailItem.Select(itemInventory => new OutputModel
                {
                    IsPackageItem = itemInventory.Item.IsPackage,
                    BaseUnitRatio = itemInventory.Item.ItemMeasureUnits.Select(unit => unit.BaseMainUnitRatio)
                                                            .FirstOrDefault(),
                    BaseMeasureUnitId = itemInventory.Item.ItemMeasureUnits.Where(unit => unit.IsMainUnit).Select(unit => unit.MeasureUnitId).FirstOrDefault(),
                    InventoryName = itemInventory.Inventory.Name,
                    IsParcode = itemInventory.Item.ItemMeasureUnits.AsQueryable().Any(barcodeCount => barcodeCount.BarcodesV2.AsQueryable().Any()),
                    MeasureUnits = itemInventory.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                    {
                        MeasureUnit = new Core.Shared.KeyValuePair()
                        {
                            Key = unit.MeasureUnit.Id,
                            Value = unit.MeasureUnit.Name,
                        },
                        Price = unit.Price,
                        Quantity = unit.Quantity,
                        Barcode = unit.BarcodesV2
                            .Where(x => x.IsDefault).Select(x => x.Value)
                            .FirstOrDefault()
                    })
                    .ToList(),
                    Item = new Core.Shared.KeyValuePair
                    {
                        Key = itemInventory.Item.Id,
                        Value = itemInventory.Item.Name
                    },
                    AvailableQuantity = itemInventory.AvailableQuantity.TrimDecimal(),
                    InventoryDetailId = itemInventory.Id,
                    ItemExpiryDate = itemInventory.ItemExpiryDate,
                    PurchasePrice = itemInventory.PurchasePrice
                })
                                        .OrderBy(m => m.InventoryDetailId)
                                        .FirstOrDefaultAsync();

                // No row passed the filters, so the item is loaded only to name it in the failure
                // message. If the item itself does not exist, reading its Name throws inside the
                // try and the catch returns the exception message instead.
                if (billValidationItem == null)
                {
                    var item = await _context.Items.AsNoTracking()
                        .Where(m => m.Id == customDamageModel.ItemId)
                        .Include(m => m.ItemMeasureUnits)
                        .ThenInclude(m => m.BarcodesV2)
                        .FirstOrDefaultAsync();

                    output = new OutputResult<OutputModel>
                    {
                        Message = $"صنف '{item.Name}' غير متواجد بالرصيد",
                        IsSucceeded = false
                    };
                }
                else
                {
                    // The chosen row's projection becomes the result.
                    outputModel = billValidationItem;

                    // Success carries the row's details and the standard validation message.
                    output = new OutputResult<OutputModel>
                    {
                        IsSucceeded = true,
                        Result = outputModel,
                        Message = ValidationSavingMessages.Item_validation(true)
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the database query, becomes a failed result
                // with the exception attached.
                output = new OutputResult<OutputModel>
                {
                    IsSucceeded = false,
                    Message = ExceptionExtensions.HandleExceptionMessage(ex),
                    Exception = ex
                };
            }

            // Never null here: the success, not-found and catch paths each assign output.
            return output;
        }
    }
}
