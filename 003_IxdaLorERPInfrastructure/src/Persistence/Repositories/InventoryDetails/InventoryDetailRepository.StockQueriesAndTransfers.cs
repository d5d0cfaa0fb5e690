/*
 * Reads InventoryDetail stock lots through the EF Core context and shapes them into report models:
 * stock per item, inventory and price, box and piece valuations, sale-screen cost data, damage and
 * expiry listings, transfer candidates and autocomplete rows. The counting methods walk sale
 * invoice detail items page by page. They call GetPageIdsV3 for the page keys and GetProductPageV3
 * for each page, storing that page's ids on the filter model before the query that reads them.
 * Transfer listings store their page on context properties, and TransferProducts adds its message
 * text to the shared error fields.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Inventories;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using System.Numerics;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Loads every lot with positive AvailableQuantity, together with its inventory and the
        /// item's measure units and their barcodes, then groups in memory by item, inventory and
        /// purchase price. Lots of one item in one inventory bought at different prices therefore
        /// stay separate rows: lots of 3 and 4 at 5.0 plus a lot of 2 at 6.0 give one row of 7 at
        /// 5.0 and one row of 2 at 6.0.
        /// </summary>
        public async Task<List<OutputModel>> ItemsInventoriesStockQueryV2()

        {
            // The positive-quantity filter runs in SQL before loading. Item is included twice
            // because each ThenInclude chain reaches only one navigation under ItemMeasureUnits;
            // EF Core merges the two paths, so both MeasureUnit and BarcodesV2 are loaded for each
            // unit.
            var inventoryDetails = await _context.InventoryDetails
                .Where(id => id.AvailableQuantity > 0)
                .Include(id => id.Inventory)
                .Include(id => id.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                        .ThenInclude(unit => unit.MeasureUnit)
                .Include(id => id.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                        .ThenInclude(unit => unit.BarcodesV2)
                .ToListAsync();

            // inventoryDetails is already a List, so the grouping and projection run in memory and
            // read only what the includes above loaded.
            var outputModels = from id in inventoryDetails
                               group id by new
                               {
                                   // The key's Id holds the ItemId and becomes the Key of the Item
                                   // pair below.
                                   Id = id.ItemId,
                                   id.InventoryId,
                                   id.PurchasePrice
                               } into g
                               select new OutputModel
                               {
                                   // Name, inventory name and measure units come from the group's
                                   // first lot; because the key fixes item and inventory, every
                                   // lot in the group shares them. Barcode is the value of the
                                   // unit's first default barcode, or null when no barcode is
                                   // flagged default.
                                   Item = new Core.Shared.KeyValuePair
                                   {
                                       Key = g.Key.Id,
                                       Value = g.First().Item.Name
                                   },
                                   InventoryName = g.First().Inventory.Name,
                                   Quantity = g.Sum(g => g.AvailableQuantity).TrimDecimal(),
                                   PurchasePrice = g.Key.PurchasePrice,
                                   MeasureUnits = g.First().Item.ItemMeasureUnits.Select(unit => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                                   {
                                       MeasureUnit = new Core.Shared.KeyValuePair
                                       {
                                           Key = unit.MeasureUnit.Id,
                                           Value = unit.MeasureUnit.Name
                                       },
                                       Quantity = unit.Quantity,
                                       Price = unit.Price,
                                       Barcode = unit.BarcodesV2.Where(c => c.IsDefault)
                                                    .Select(c => c.Value)
                                                    .FirstOrDefault()
                                   })
                                   .ToList()
                               };

            // The query expression is deferred; ToList runs it once over the loaded lots.
            return outputModels.ToList();
        }

        /// <summary>
        /// Keeps the rows from ItemsInventoriesStockQuery whose expiry falls within each row's own
        /// NumberAlarmDays window, counted in whole calendar days.
        /// </summary>
        public async Task<List<OutputModel>> ExpiredItemsQuery()
        {
            // First throws if ErpConfigurations has no row, so the method needs at least one
            // configuration record.
            int numberAlarmExpired = _context.ErpConfigurations.First().NumberAlarmExpired;
            var result = await ItemsInventoriesStockQuery();

            // Only the date parts are subtracted, so the time of day does not move a row across
            // the boundary. With NumberAlarmDays 7, expiry in 5 days gives 5 and is kept, 9 days
            // is dropped, and an expiry already past gives a negative count and is always kept.
            // ItemExpiryDate.Value throws for a row with no expiry date. DistinctBy after OrderBy
            // keeps the first row per Id in item-name order.
            return result.Where(i => (i.ItemExpiryDate.Value.Date - DateTime.Now.Date).Days <= i.NumberAlarmDays).OrderBy(i => i.Item.Value)
                .DistinctBy(i => i.Id)
                .ToList();
        }
        /// <summary>
        /// Values the stock of each item that has a positive lot, splitting total quantity into
        /// whole-box and piece figures. Only Item and its ItemMeasureUnits are loaded, since only
        /// unit quantities are read.
        /// </summary>
        public async Task<List<InventoriesPriceModel>> InventoriesPriceQuery()
        {
            var inventoryDetails = await _context.InventoryDetails
                .Where(r => r.AvailableQuantity > 0)
                .Include(r => r.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                .ToListAsync();

            // Grouping is by the Item object. In this tracking query EF Core resolves each item
            // key to a single instance, so each group holds all positive lots of one item.
            var result = inventoryDetails
                .GroupBy(r => r.Item)
                .Select(select =>
                {
                    // An item has sub units when any of its measure units has Quantity above 1;
                    // the first such unit supplies the box size in subUnitQty, which stays null
                    // otherwise and is dereferenced only when hasSubUnits is true.
                    bool hasSubUnits = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1) != null;
                    decimal totalQty = select.Sum(s => s.AvailableQuantity).TrimDecimal();
                    int? subUnitQty = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1)?.Quantity;

                    // The piece price is the plain average of the lots' purchase prices, not
                    // weighted by quantity, rounded to three places: a lot of 100 at 2 and a lot
                    // of 1 at 4 give 3.000.
                    decimal picesPrice = Math.Round(select.Sum(s => s.PurchasePrice) / select.Count(), 3);

                    // With sub units, pieces are the remainder after whole boxes, while the box
                    // figure is the decimal quotient and keeps its fraction: a total of 25 with
                    // box size 12 gives 1 piece and 25 / 12 ≈ 2.0833 boxes before TrimDecimal.
                    // Without sub units all stock counts as pieces and boxes are zero.
                    decimal picesQuantity = (hasSubUnits ? totalQty % subUnitQty.Value : totalQty).TrimDecimal();
                    decimal boxQuantity = (hasSubUnits ? totalQty / subUnitQty.Value : decimal.Zero).TrimDecimal();

                    // BoxPrice is the piece price times the box size, e.g. 3.000 × 12 = 36.000.
                    // The totals multiply each quantity by its price and round to three places,
                    // and every box figure is zero when the item has no sub unit.
                    return new InventoriesPriceModel
                    {
                        ProductId = select.Key.Id,
                        ProductName = select.Key.Name,
                        PicesQuantity = picesQuantity,
                        BoxQuantity = boxQuantity,
                        PicesPrice = picesPrice,
                        BoxPrice = Math.Round(hasSubUnits ? picesPrice * subUnitQty.Value : 0.000m, 3),
                        TotalPicesPrice = Math.Round(picesQuantity * picesPrice, 3),
                        TotalBoxPrice = hasSubUnits ? Math.Round(boxQuantity * subUnitQty.Value * picesPrice, 3) : 0.000m
                    };
                })
                .ToList();

            return result;
        }

        /// <summary>
        /// Same valuation as InventoriesPriceQuery except for the piece price, which is taken from
        /// a single lot instead of an average. Purchase invoice details and their invoices are
        /// loaded so that each lot's invoice date can be compared.
        /// </summary>
        public async Task<List<InventoriesPriceModel>> InventoriesPriceQueryV3()
        {
            var inventoryDetails = await _context.InventoryDetails
                .Where(r => r.AvailableQuantity > 0)
                .Include(r => r.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                .Include(r => r.PurchaseInvoicedetail)
                    .ThenInclude(detail => detail.PurchaseInvoice)
                .ToListAsync();

            var result = inventoryDetails
                .GroupBy(r => r.Item)
                .Select(select =>
                {
                    bool hasSubUnits = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1) != null;
                    decimal totalQty = select.Sum(s => s.AvailableQuantity).TrimDecimal();
                    int? subUnitQty = select.FirstOrDefault().Item.ItemMeasureUnits.FirstOrDefault(u => u.Quantity > 1)?.Quantity;
                    // Lots are ordered by purchase invoice date, newest first; a lot without an
                    // invoice detail or invoice sorts as DateTime.MinValue, so it is picked only
                    // when no lot in the group has a dated invoice. The chosen lot's
                    // PurchasePrice, rounded to three places, becomes the piece price.
                    // OrderByDescending is stable, so among equal dates the first lot in group
                    // order wins. The ordering is evaluated twice, once for the null test and once
                    // for the price.
                    decimal picesPrice = Math.Round(select.OrderByDescending(s => s.PurchaseInvoicedetail != null && s.PurchaseInvoicedetail.PurchaseInvoice != null ? s.PurchaseInvoicedetail?.PurchaseInvoice.Date : DateTime.MinValue).FirstOrDefault() != null ? select.OrderByDescending(s => s.PurchaseInvoicedetail != null && s.PurchaseInvoicedetail?.PurchaseInvoice != null ? s.PurchaseInvoicedetail?.PurchaseInvoice.Date : DateTime.MinValue).FirstOrDefault().PurchasePrice : decimal.Zero, 3);

                    // The split into pieces and boxes and the totals follow the same arithmetic as
                    // InventoriesPriceQuery, using this latest-purchase piece price.
                    decimal picesQuantity = (hasSubUnits ? totalQty % subUnitQty.Value : totalQty).TrimDecimal();
                    decimal boxQuantity = (hasSubUnits ? totalQty / subUnitQty.Value : decimal.Zero).TrimDecimal();

                    return new InventoriesPriceModel
                    {
                        ProductId = select.Key.Id,
                        ProductName = select.Key.Name,
                        PicesQuantity = picesQuantity,
                        BoxQuantity = boxQuantity,
                        PicesPrice = picesPrice,
                        BoxPrice = Math.Round(hasSubUnits ? picesPrice * subUnitQty.Value : 0.000m, 3),
                        TotalPicesPrice = Math.Round(picesQuantity * picesPrice, 3),
                        TotalBoxPrice = hasSubUnits ? Math.Round(boxQuantity * subUnitQty.Value * picesPrice, 3) : 0.000m
                    };
                })
                .ToList();

            return result;
        }


        /// <summary>
        /// Builds the sale-screen list: one row per qualifying lot, with the item's sale prices,
        /// measure units and a purchase cost averaged over all stock sharing its barcode.
        /// Everything up to ToListAsync is composed into one server-side query.
        /// </summary>
        public async Task<List<Core.Models.ItemComponent.Item.SalesModel>> SalesQuery()
        {
            // Both configuration values are read with separate First calls, each a round trip that
            // throws if no configuration row exists.
            int numberAlarmSell = _context.ErpConfigurations.First().NumberAlarmSell;
            string alarmSellDate = _context.ErpConfigurations.First().AlarmSellDate;
            // A lot qualifies when its item is not deleted, it has positive stock, its item has a
            // positive BoxSizeQuantity, it has no parent contract invoice detail, and it either
            // has no purchase invoice detail or that invoice has no rows in either gift receipt
            // collection. SalePrice is the price of the unit with Quantity 1, or 0 when there is
            // none. LockerId is null when the item has no ThirdCategory.
            var result = _context.InventoryDetails
                .Where(id =>
                    !id.Item.IsDeleted
                    && (id.AvailableQuantity > 0)
                    && (id.Item.BoxSizeQuantity > 0)
                    && id.ParentContractInvoiceDetailId == null
                    && (id.PurchaseInvoicedetail == null || id.PurchaseInvoicedetail.PurchaseInvoice.ReceivedInventoryItemGiftReciganes.Count == 0 &&
                    id.PurchaseInvoicedetail.PurchaseInvoice.ReceivedInventoryItemGiftReceigans.Count == 0)
                )
                .Select(inv => new
                {
                    inv,
                    ItemId = inv.Item.Id,
                    ItemName = inv.Item.Name,
                    LockerId = inv.Item.ThirdCategory != null ? inv.Item.ThirdCategory.Id : (Guid?)null,
                    LockerName = inv.Item.ThirdCategory != null ? inv.Item.ThirdCategory.Name : "",
                    CategoryName = inv.Item.SubCategory.Name,
                    IsAlertInSale = inv.Item.IsAlertInSale,
                    PurchasePrice = inv.PurchasePrice,
                    SalePrice = inv.Item.ItemMeasureUnits
                        .Where(mu => mu.Quantity == 1)
                        .Select(mu => mu.Price)
                        .FirstOrDefault(),
                    MeasureUnitsCount = inv.Item.ItemMeasureUnits.Count,
                    Barcode = inv.Item.Barcode,
                    AllAvailableQuantity = inv.AvailableQuantity,
                    BoxSizeQuantity = inv.Item.BoxSizeQuantity,
                });
            // Adds correlated subqueries per row. PiecePrices holds, for an item with a locker and
            // several measure units, all non-deleted piece sale prices stored for items of the
            // same barcode in that locker; with one unit it holds just SalePrice, and with no
            // locker it is empty. The locker totals sum quantity and price × quantity over
            // positive, non-deleted lots of that barcode whose inventory type Id equals the locker
            // Id, and are 0 without a locker; the unfiltered totals drop the locker condition.
            var expiredResult = result.Select(i => new
            {
                i.ItemId,
                i.ItemName,
                i.LockerName,
                i.IsAlertInSale,
                i.CategoryName,
                i.SalePrice,
                PiecePrices = i.LockerId.HasValue
                    ? i.MeasureUnitsCount > 1
                        ? _context.ItemOthersPiecesSalePrices
                            .Where(p => p.Item.Barcode == i.Barcode
                                     && p.LockerId == i.LockerId
                                     && p.IsDeleted == false)
                            .Select(p => p.SalePrice)
                            .ToList()
                        : new List<decimal> { i.SalePrice }
                    : new List<decimal>(),
                i.AllAvailableQuantity,
                TotalAvailableQty = i.LockerId.HasValue
                    ? _context.InventoryDetails
                        .Where(id => id.Item.Barcode == i.Barcode
                                   && id.Inventory.InventoryType.Id == i.LockerId
                                   && id.AvailableQuantity > 0
                                   && !id.Item.IsDeleted)
                        .Sum(id => id.AvailableQuantity)
                    : 0m,
                TotalWeightedPrice = i.LockerId.HasValue
                    ? _context.InventoryDetails
                        .Where(id => id.Item.Barcode == i.Barcode
                                   && id.Inventory.InventoryType.Id == i.LockerId
                                   && id.AvailableQuantity > 0
                                   && !id.Item.IsDeleted)
                        .Sum(id => id.PurchasePrice * id.AvailableQuantity)
                    : 0m,
                TotalQtyUnfiltered = _context.InventoryDetails
                    .Where(id => id.Item.Barcode == i.Barcode
                              && id.AvailableQuantity > 0
                              && !id.Item.IsDeleted)
                    .Sum(id => id.AvailableQuantity),
                TotalWeightedPriceUnfiltered = _context.InventoryDetails
                    .Where(id => id.Item.Barcode == i.Barcode
                              && id.AvailableQuantity > 0
                              && !id.Item.IsDeleted)
                    .Sum(id => id.PurchasePrice * id.AvailableQuantity),
                i.BoxSizeQuantity,
                MeasureUnits = i.inv.Item.ItemMeasureUnits
                    .Select(itemUnit => new
                    {
                        itemUnit.Id,
                        itemUnit.Quantity,
                        itemUnit.Price,
                        itemUnit.SecondPrice,
                        itemUnit.ThirdPrice,
                        MeasureUnitId = itemUnit.MeasureUnit.Id,
                        MeasureUnitName = itemUnit.MeasureUnit.Name,
                        Barcode = itemUnit.BarcodesV2
                                .Where(c => c.IsDefault)
                                .Select(c => c.Value)
                                .FirstOrDefault()
                    })
                    .ToList(),
                i.MeasureUnitsCount
            });

            // One ToListAsync executes the whole projection; the rest maps in memory.
            // PurchasePrice is the quantity-weighted average within the locker: lots of 10 at 2
            // and 30 at 3 give (20 + 90) / 40 = 2.75, or 0 with no stock. PurchasePriceBoxSize
            // uses the unfiltered average times BoxSizeQuantity, so the same lots with a box of 12
            // give 2.75 × 12 = 33, and it is 0 unless both figures are positive.
            var results = (await expiredResult.ToListAsync())
                .Select(x => new Core.Models.ItemComponent.Item.SalesModel
                {
                    Locker = x.LockerName,
                    Item = new Core.Shared.KeyValuePair
                    {
                        Key = x.ItemId,
                        Value = x.ItemName
                    },
                    IsAlertInSale = x.IsAlertInSale,
                    ThirdCategory = x.CategoryName,
                    BoxSizeQuantity = x.BoxSizeQuantity,
                    AllAvailableQuantity = x.AllAvailableQuantity.TrimDecimal(),
                    PiecePrices = x.PiecePrices,
                    PurchasePrice = x.TotalAvailableQty > 0
                        ? x.TotalWeightedPrice / x.TotalAvailableQty
                        : 0m,
                    PurchasePriceBoxSize = x.BoxSizeQuantity > 0 && x.TotalQtyUnfiltered > 0
                        ? x.TotalWeightedPriceUnfiltered / x.TotalQtyUnfiltered * x.BoxSizeQuantity
                        : 0m,
                    MeasureUnites = x.MeasureUnits
                        .Select(itemUnit => new Core.Models.ItemComponent.Item.ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnitId,
                            Name = itemUnit.MeasureUnitName,
                            Barcode = itemUnit.Barcode,
                            Price = itemUnit.Price,
                            PiceQuantity = itemUnit.Quantity,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                        })
                        .ToList(),
                    SalePrice = x.SalePrice,
                    SalePriceBoxSize = x.MeasureUnitsCount > 1
                        ? x.MeasureUnits
                            .Where(mu => mu.Quantity > 1)
                            .Select(mu => mu.Price)
                            .FirstOrDefault()
                        : x.MeasureUnits
                            .Where(mu => mu.Quantity == 1)
                            .Select(mu => mu.Price)
                            .FirstOrDefault(),
                })
                .OrderBy(i => i.Item.Value)
                .DistinctBy(i => i.Id)
                .ToList();


            // Each row's SalePriceBoxSize is the price of the first unit with Quantity above 1
            // when the item has several units, otherwise the price of its Quantity 1 unit, and 0
            // when that unit is missing.
            return results;
        }

        /// <summary>
        /// Lists each item that has at least one lot with positive stock. Distinct runs in SQL over
        /// the selected items, so an item with several such lots appears once; the rows carry only
        /// item number and name and are sorted by name in memory.
        /// </summary>
        public async Task<List<Core.Models.SalesInvoiceDetail.DailySalesReportModel>> DailySalesQuery()
        {
            var items = await _context.InventoryDetails
                .Where(r => r.AvailableQuantity > 0)
                .Select(r => r.Item)
                .Distinct()
                .ToListAsync();

            var results = items.Select(item => new Core.Models.SalesInvoiceDetail.DailySalesReportModel
            {
                ItemNumber = item.ItemNumber,
                ItemName = item.Name
            });
            return results.OrderBy(item => item.ItemName).ToList();
        }

        /// <summary>
        /// Pages through damage rows: lots tied to a sale invoice detail item whose MaxQty is
        /// negative. Quantity flips that sign, so MaxQty -3 shows as 3. ActualItemQty gives stock
        /// in boxes when the item's box size is positive: 24 available with a box of 12 gives 2.
        /// The invoice date is used when present, otherwise the lot's creation time.
        /// </summary>
        public async Task<(int, IReadOnlyCollection<CustomDamageModelV2>)> Read(int skip, int take, Guid? inventoryId, Guid? lockerId)
        {
            IQueryable<CustomDamageModelV2> items = _context.InventoryDetails
                .Where(i => i.SaleInvoiceDetailItemId != null && i.SaleInvoiceDetailItem.MaxQty < 0)
                .Select(i => new CustomDamageModelV2
                {
                    // Id is used to identify the entity and map result to detail entity
                    Id = i.Id,
                    // ActualItemQty is used to get available quantity
                    ActualItemQty = i.Item.BoxSizeQuantity > 0 ? i.AvailableQuantity / i.Item.BoxSizeQuantity : i.AvailableQuantity,
                    Item = i.Item != null ?
                        new Core.Shared.KeyValuePair
                        {
                            Key = i.Item.Id,
                            Value = i.Item.Name
                        } : null,
                    InventoryItem = i.SaleInvoiceDetailItem != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.SaleInvoiceDetailItem.Id,
                        Value = i.SaleInvoiceDetailItem.SaleInvoice.InvoiceNumber
                    } : null,
                    InventoryItemDate = i.SaleInvoiceDetailItem != null && i.SaleInvoiceDetailItem.SaleInvoice.Date != null ? i.SaleInvoiceDetailItem.SaleInvoice.Date : i.CreatedOn,
                    Quantity = i.SaleInvoiceDetailItem != null ? i.SaleInvoiceDetailItem.MaxQty * -1 : 0,
                    Inventory = i.Inventory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Inventory.Id,
                        Value = i.Inventory.Name
                    } : null,
                    Locker = i.Item != null && i.Item.ThirdCategory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Item.ThirdCategory.Id,
                        Value = i.Item.ThirdCategory.Name
                    } : null
                });

            // A null id means no filter. Unlike ExpiredReport, Guid.Empty is not treated as absent
            // and matches only rows keyed by it. Both filters apply to the projected model and
            // still translate to SQL.
            if (inventoryId != null)
                items = items.Where(i => i.Inventory.Key == inventoryId);
            if (lockerId != null)
                items = items.Where(i => i.Locker != null && i.Locker.Key == lockerId);
            // The page and the total are two separate queries over the same filtered IQueryable;
            // the count below ignores Skip and Take, so it covers every matching row.
            var pageRows = await items
                .Skip(skip)
                .Take(take).ToListAsync();


            // Count is main count
            var count = items.Count();

            return (count, pageRows);
        }

        /// <summary>
        /// Pages through lots whose NormalizedExpiryDate is at most numberOfDays calendar days from
        /// today, including lots already past expiry, whose day count is negative. With
        /// numberOfDays 30, expiry in 20 days is kept and expiry in 45 days is dropped.
        /// </summary>
        public async Task<(int, IReadOnlyCollection<CustomDamageModelV3>)> ExpiredReport(int skip, int take, Guid? inventoryId, Guid? lockerId, int? availableQuantity, int numberOfDays)
        {
            IQueryable<CustomDamageModelV3> items = _context.InventoryDetails
                .Where(i => i.NormalizedExpiryDate != null && (i.NormalizedExpiryDate.Value.Date - DateTime.Now.Date).Days <= numberOfDays)
                .Select(i => new CustomDamageModelV3
                {
                    // Id is used to identify the entity and map result to detail entity
                    Id = i.Id,
                    // ActualItemQty is used to get available quantity
                    ActualItemQty = i.Item.BoxSizeQuantity > 0 ? i.AvailableQuantity / i.Item.BoxSizeQuantity : i.AvailableQuantity,
                    Item = i.Item != null ?
                        new Core.Models.ItemComponent.Item.ItemModelV2
                        {
                            Item = new Core.Shared.KeyValuePair
                            {
                                Key = i.Item.Id,
                                Value = i.Item.Name
                            },
                            Barcode = i.Item.Barcode,
                            MeasureUnits = i.Item.ItemMeasureUnits.Select(i => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                            {
                                MeasureUnit = new Core.Shared.KeyValuePair
                                {
                                    Key = i.MeasureUnit.Id,
                                    Value = i.MeasureUnit.Name
                                },
                                Quantity = i.Quantity,
                                Barcode = i.Barcode,
                                Price = i.Price
                            }).ToList()
                        } : null,
                    Quantity = i.AvailableQuantity,
                    Inventory = i.Inventory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Inventory.Id,
                        Value = i.Inventory.Name
                    } : null,
                    Locker = i.Item != null && i.Item.ThirdCategory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Item.ThirdCategory.Id,
                        Value = i.Item.ThirdCategory.Name
                    } : null,
                    Date = i.NormalizedExpiryDate != null ? i.NormalizedExpiryDate : null
                });

            // Here both null and Guid.Empty mean no filter. availableQuantity is compared with
            // ActualItemQty, so for boxed items it is a minimum number of boxes: with
            // availableQuantity 2 and boxes of 12, 30 pieces (2.5) pass and 20 pieces (about 1.67)
            // do not.
            if (inventoryId != null && inventoryId != Guid.Empty)
                items = items.Where(i => i.Inventory.Key == inventoryId);
            if (lockerId != null && lockerId != Guid.Empty)
                items = items.Where(i => i.Locker != null && i.Locker.Key == lockerId);
            if (availableQuantity != null)
                items = items.Where(i => i.ActualItemQty >= (decimal)availableQuantity);

            // Although the method is async, Count and ToList run synchronously as two separate
            // queries; the count covers all filtered rows and the list only the page.
            return (items.Count(), items.Skip(skip).Take(take).ToList());
        }

        /// <summary>
        /// Repeats ExpiredReport's query and filters without paging and returns the string
        /// GeneratePdf produces from the rows. A change to the filter rules in one of the two
        /// methods has to be made in the other for the printout to match the paged report.
        /// </summary>
        public async Task<string> PrintExpiredReport(Guid? inventoryId, Guid? lockerId, int? availableQuantity, int numberOfDays)
        {
            IQueryable<CustomDamageModelV3> items = _context.InventoryDetails
                .Where(i => i.NormalizedExpiryDate != null && (i.NormalizedExpiryDate.Value.Date - DateTime.Now.Date).Days <= numberOfDays)
                .Select(i => new CustomDamageModelV3
                {
                    // Id is used to identify the entity and map result to detail entity
                    Id = i.Id,
                    // ActualItemQty is used to get available quantity
                    ActualItemQty = i.Item.BoxSizeQuantity > 0 ? i.AvailableQuantity / i.Item.BoxSizeQuantity : i.AvailableQuantity,
                    Item = i.Item != null ?
                        new Core.Models.ItemComponent.Item.ItemModelV2
                        {
                            Item = new Core.Shared.KeyValuePair
                            {
                                Key = i.Item.Id,
                                Value = i.Item.Name
                            },
                            Barcode = i.Item.Barcode,
                            MeasureUnits = i.Item.ItemMeasureUnits.Select(i => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                            {
                                MeasureUnit = new Core.Shared.KeyValuePair
                                {
                                    Key = i.MeasureUnit.Id,
                                    Value = i.MeasureUnit.Name
                                },
                                Quantity = i.Quantity,
                                Barcode = i.Barcode,
                                Price = i.Price
                            }).ToList()
                        } : null,
                    Quantity = i.AvailableQuantity,
                    Inventory = i.Inventory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Inventory.Id,
                        Value = i.Inventory.Name
                    } : null,
                    Locker = i.Item != null && i.Item.ThirdCategory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Item.ThirdCategory.Id,
                        Value = i.Item.ThirdCategory.Name
                    } : null,
                    Date = i.NormalizedExpiryDate != null ? i.NormalizedExpiryDate : null
                });

            if (inventoryId != null && inventoryId != Guid.Empty)
                items = items.Where(i => i.Inventory.Key == inventoryId);
            if (lockerId != null && lockerId != Guid.Empty)
                items = items.Where(i => i.Locker != null && i.Locker.Key == lockerId);
            if (availableQuantity != null)
                items = items.Where(i => i.ActualItemQty >= (decimal)availableQuantity);

            // Sorting by item name happens in the query, before the rows reach GeneratePdf.
            return await items.AsNoTracking()
                 .OrderBy(i => i.Item.Item.Value)
                 .GeneratePdf();
        }

        /// <summary>
        /// Changes the caller's filter: IsPrint becomes true and Take becomes the number of
        /// Inventories rows, so the single GetProductFilterAll call can span as many rows as there
        /// are inventories.
        /// </summary>
        public async Task<List<string>> ProductReport(FilterModelV3 model)
        {
            model.IsPrint = true;
            model.Take = await _context.Inventories.CountAsync();
            return await GetProductFilterAll(model);
        }

        /// <summary>
        /// Loads every lot that is not linked to a sale invoice detail item into memory, keeps a
        /// leading slice sized by configuration, and maps each kept lot to a stock row naming the
        /// document it came from.
        /// </summary>
        public async Task<ICollection<Core.Models.ItemComponent.Item.ItemStockModel>> ItemStockQuery(int skip, int take, string search = null)
        {
            var items = _context.InventoryDetails.Where(i => i.SaleInvoiceDetailItemId == null).ToList();
            int number = 0;
            List<InventoryDetail> itemsList = new List<InventoryDetail>();
            // When NumberOfInventoryDetailsOfSaleProcess is 0 nothing is copied and the result is
            // empty. Otherwise the counter starts at 0 and the test is <=, so a setting of 3
            // copies the first 4 lots in the order the query returned them. The configuration is
            // read again on every iteration, one query per lot.
            if (_context.ErpConfigurations.First().NumberOfInventoryDetailsOfSaleProcess != 0)
                items.ForEach(i =>
                {
                    if (number <= _context.ErpConfigurations.First().NumberOfInventoryDetailsOfSaleProcess)
                    {
                        itemsList.Add(i);
                        number++;
                    }
                });
            var outputModels = (from id in itemsList
                                select new Core.Models.ItemComponent.Item.ItemStockModel
                                {
                                    // The source document is picked in a fixed order: sale detail,
                                    // then gift-claimable detail, then purchase invoice detail,
                                    // then receiving-from-gift detail, and null when none is set;
                                    // only the first id that is set is used.
                                    Item = (id.Item != null) ? new Core.Shared.KeyValuePair
                                    {
                                        Key = id.Item.Id,
                                        Value = id.Item.Name
                                    } : null,
                                    InventoryItem = (id.SaleInvoiceDetailItemId != null) ? new Core.Shared.KeyValuePair
                                    {
                                        Key = id.SaleInvoiceDetailItemId.Value
                                        ,
                                        Value = id.SaleInvoiceDetailItem.SaleInvoice.InvoiceNumber
                                    } : ((id.GiftFromGiftClaimableDetailId != null ? new Core.Shared.KeyValuePair
                                    {
                                        Key = id.GiftFromGiftClaimableDetailId.Value
                                        ,
                                        Value = id.GiftFromGiftClaimableDetail.GiftFromGiftClaimable.InvoiceNumber
                                    } : ((id.PurchaseInvoicedetailId != null) ? new Core.Shared.KeyValuePair
                                    {
                                        Key = id.PurchaseInvoicedetailId.Value,
                                        Value = id.PurchaseInvoicedetail.PurchaseInvoice.InvoiceNumber
                                    } : ((id.ReceivingFromGiftDetailId != null) ? new Core.Shared.KeyValuePair
                                    {
                                        Key = id.ReceivingFromGiftDetailId.Value,
                                        Value = id.ReceivingFromGiftDetail.InvoiceNumber
                                    } : null)))),
                                    Inventory = (id.Inventory != null) ? new Core.Shared.KeyValuePair
                                    {
                                        Key = id.Inventory.Id,
                                        Value = id.Inventory.Name
                                    } : null,
                                    Quantity = id.AvailableQuantity,
                                    ExpiryDate = id.ExpiryDate,
                                    CreatedOn = id.CreatedOn,
                                    ReferenceStockMovementDetailId = id.ReferenceStockMovementDetailId
                                }).ToList();



            // Lots with zero or negative stock are dropped only after mapping, so they still count
            // toward the configured slice above.
            outputModels = outputModels.Where(r => r.Quantity > 0).ToList();
            return outputModels;
        }

        /// <summary>
        /// Lists stock of one inventory, optionally one item, using quantities from the latest
        /// inventory count session. Each lot is left-joined to session items on ItemId only; a row
        /// survives when it has no session item or its session item belongs to the session with the
        /// highest GroupNumber for this inventory.
        /// </summary>
        public async Task<List<Core.Models.ItemComponent.Item.ItemStockModelV3>> ItemStockQueryV3(Guid? inventoryId, Guid? itemId)
        {
            var outputModels = await (
                    from id in _context.InventoryDetails.Where(i => i.InventoryId == inventoryId && (itemId == null || i.ItemId == itemId))
                    join isi in _context.InventorySessionItems on id.ItemId equals isi.ItemId into gj
                    from subisi in gj.DefaultIfEmpty()
                    where subisi == null || subisi.InventorySessionMainId == _context.InventorySessionMains
                                            .Where(i => i.InventoryId == inventoryId)
                                            .OrderByDescending(i => i.GroupNumber)
                                            .Select(i => i.Id)
                                            .FirstOrDefault()
                    select new Core.Models.ItemComponent.Item.ItemStockModelV3
                    {
                        // AutoPrice scales the lot's purchase price by the Quantity of the item's
                        // measure unit whose name equals the literal in the filter, or by 1 when
                        // there is no such unit: purchase price 2 with unit quantity 24 gives 48.
                        Item = new Core.Shared.KeyValuePair
                        {
                            Key = id.Item.Id,
                            Value = id.Item.Name
                        },
                        Inventory = new Core.Shared.KeyValuePair
                        {
                            Key = id.Inventory.Id,
                            Value = id.Inventory.Name
                        },
                        AutoPrice = id.PurchasePrice * (id.Item.ItemMeasureUnits.Where(imu => imu.MeasureUnit.Name == "كرتون").FirstOrDefault() == null ? 1 : id.Item.ItemMeasureUnits.Where(imu => imu.MeasureUnit.Name == "كرتون").FirstOrDefault().Quantity),
                        Quantity = subisi != null ? subisi.AvailableQuantity : 0m,
                    }

                ).ToListAsync();

            // Quantity comes from the session item and is 0 when the join found none, so lots
            // without a counted session item, or counted at zero, drop out here. A lot matched by
            // several session items of the latest session yields one row per match.
            outputModels = outputModels.Where(r => r.Quantity > 0).ToList();
            return outputModels;
        }


        #region Counting


        /// <summary>
        /// Posts cost movements for sale detail items page by page. For each lot linked to a sale
        /// it credits the lot's quantity through KfoubsatMovementToDerivative2, then posts a cash
        /// movement and a COGS movement with the accumulated cost. Any exception is written to the
        /// console and the method returns false.
        /// </summary>
        public async Task<bool> InventorySpendingV3(FilterModelV3 model, Action<int> updatePagesProgress = null)
        {
            try
            {
                // GetPageIdsV3 supplies the page keys; for each one, GetProductPageV3 returns that
                // page's ids, stored on model.SaleDetailsIds before the query reads them.
                var pageIds = await GetPageIdsV3(model);
                var availableQuantity = _context.ErpConfigurations.First().NumberOfInventoryDetailsOfSaleProcess;

                for (int i = 0; i < pageIds.Count; i++)
                {
                    // operationNumber restarts at 0 for every page and advances once per lot
                    // distribution, so numbers are unique only within a page.
                    int operationNumber = 0;

                    model.SaleDetailsIds = await GetProductPageV3(model, pageIds[i]);

                    // Each lot linked to a sale detail becomes a distribution whose Quantity is
                    // the negated AvailableQuantity, so a lot holding -5 gives 5. Its date is the
                    // sale invoice date when the lot has a sale link, otherwise its creation time.
                    // Account, inventory and item references are shaped into Update objects for
                    // the movement helpers.
                    var items = await _context.SaleInvoiceDetailItems
                        .Where(sidi => model.SaleDetailsIds.Contains(sidi.Id))
                        .Select(sidi => new
                        {
                            GainDistributions = sidi.InventoryDetails
                                .Select(spd => new
                                {
                                    Quantity = -spd.AvailableQuantity,
                                    PurchasePrice = spd.PurchasePrice,
                                    Date = spd.SaleInvoiceDetailItem != null ? spd.SaleInvoiceDetailItem.SaleInvoice.Date : spd.CreatedOn,
                                    ReferenceStockMovementDetailId = spd.ReferenceStockMovementDetailId,
                                    InventoryDetailId = spd.Id,
                                    InventoryId = spd.InventoryId,
                                    ItemId = spd.ItemId
                                })
                                .ToList(),
                            SaleDetailId = sidi.Id,
                            SaleQuantity = sidi.MaxQty * -1,
                            SalesCogs = sidi.ReferenceAccountMovementDetailId,
                            Date = sidi.SaleInvoice.Date,
                            ReferenceAccountMovementDetailId = sidi.SaleInvoice.ReferenceAccountMovementDetailId,
                            ReferenceAccountMovementId = sidi.SaleInvoice.ReferenceAccountMovementId,
                            MainReferenceAccountMovementId = sidi.SaleInvoice.MainReferenceAccountMovementId,
                            Inventory = new Core.Shared.Update
                            {
                                Id = sidi.SaleInvoice.Inventory.Id,
                                Name = sidi.SaleInvoice.Inventory.Name,
                                HeadCOAId = sidi.SaleInvoice.Inventory.HeadCOA.Id
                            },
                            Cash = new Core.Shared.Update
                            {
                                Id = sidi.SaleInvoice.Account.Id,
                                Name = sidi.SaleInvoice.Account.Name,
                                HeadCOAId = sidi.SaleInvoice.Account.HeadCOA.Id
                            },
                            Item = new Core.Shared.Update
                            {
                                Id = sidi.Item.Id,
                                Name = sidi.Item.Name,
                                HeadCOAId = sidi.Item.ItemType.StockAccount.HeadCOA.Id
                            },
                            RelatedAccounts = sidi.Item.ItemType.StockAccount.RelatedAccounts.Select(ra => new Core.Shared.Update
                            {
                                Id = ra.Id,
                                Name = ra.Name,
                                HeadCOAId = ra.HeadCOA.Id
                            }).ToList()
                        })
                        .ToListAsync();

                    foreach (var item in items)
                    {

                        // One entry per lot id holds available, the negated sum of that lot's
                        // distributions, which for a single lot is its AvailableQuantity again:
                        // Quantity 5 gives available -5. Entries are replaced rather than edited,
                        // because a List of value tuples hands out copies.
                        var availableList = new List<(Guid id, Guid invId, decimal available)>();

                        // Separate list to track available quantities without affecting GainDistributions
                        availableList = item.GainDistributions
                            .GroupBy(x => new { x.InventoryDetailId, x.InventoryId, x.ItemId })
                            .Select(g => (
                                g.Key.InventoryDetailId,
                                g.Key.InventoryId,
                                available: g.Sum(x => x.Quantity) * -1
                            ))
                            .ToList();

                        // Each distribution credits its Quantity while the remaining amount is
                        // positive; a lot with zero or positive stock has Quantity ≤ 0, skips the
                        // loop and reaches the movements below with a total of 0.
                        foreach (var quantity in item.GainDistributions)
                        {
                            // Processing start

                            var remainingQtyToCredit = quantity.Quantity;
                            // totalCreditedCost gathers what this distribution posts and feeds
                            // both the cash and the COGS movement.
                            var totalCreditedCost = 0m;

                            while (remainingQtyToCredit > 0m)
                            {
                                var mainCost = quantity.PurchasePrice;

                                // The index always exists because availableList was built from the
                                // same distributions.
                                var availableListIndex = availableList.FindIndex(f => f.id == quantity.InventoryDetailId);

                                // Handle insufficient stock
                                if (availableList[availableListIndex].available < remainingQtyToCredit)
                                {
                                    // When available is below the remaining quantity, the whole
                                    // gap is posted as a shortage and counted at unit cost 1.00 in
                                    // the total. Remaining 5 with available -5 gives a shortage of
                                    // 10; available becomes -15 and remaining becomes -5, so the
                                    // loop ends after one pass.
                                    var shortageQty = remainingQtyToCredit - availableList[availableListIndex].available;

                                    await KfoubsatMovementToDerivative2(
                                            mainCost,
                                            shortageQty,
                                            quantity.InventoryDetailId,
                                            item.SaleDetailId,
                                            operationNumber,
                                            quantity.Date
                                        );

                                    totalCreditedCost += 1.00m * shortageQty;
                                    availableList[availableListIndex] = (availableList[availableListIndex].id, availableList[availableListIndex].invId, availableList[availableListIndex].available - shortageQty);
                                    remainingQtyToCredit -= shortageQty;
                                }
                                else
                                {
                                    // When available covers the remaining quantity, Math.Min
                                    // yields the remaining quantity, which is credited at the
                                    // lot's purchase price: remaining 4 with available 10 credits
                                    // 4 at mainCost and leaves 6 available.
                                    var creditQty = Math.Min(remainingQtyToCredit, availableList[availableListIndex].available);
                                    await KfoubsatMovementToDerivative2(
                                        mainCost,
                                        creditQty,
                                        quantity.InventoryDetailId,
                                        item.SaleDetailId,
                                        operationNumber,
                                        quantity.Date
                                    );

                                    totalCreditedCost += mainCost * creditQty;
                                    availableList[availableListIndex] = (availableList[availableListIndex].id, availableList[availableListIndex].invId, availableList[availableListIndex].available - creditQty);
                                    remainingQtyToCredit -= creditQty;
                                }
                            }

                            // Cash/Expense Movement
                            if (totalCreditedCost >= 0m && item.Cash != null && item.Inventory != null)
                            {
                                // The cash movement uses the absolute total and is posted even
                                // when the total is 0, but only when the sale has both an account
                                // and an inventory.
                                await CashMovement2(
                                    Math.Abs(totalCreditedCost),
                                    item.Cash,
                                    item.Inventory,
                                    model.OperationByUser,
                                    item.ReferenceAccountMovementDetailId,
                                    item.ReferenceAccountMovementId,
                                    item.MainReferenceAccountMovementId,
                                    operationNumber,
                                    item.Date
                                );
                            }

                            // COGS Movement
                            if (item.Item != null && item.Inventory != null)
                            {
                                // The COGS movement gets the same total together with the item's
                                // stock account, its related accounts and the sale detail's
                                // ReferenceAccountMovementDetailId.
                                await SalesCogsMovementToDerivative2(
                                    totalCreditedCost,
                                    item.Item,
                                    item.Inventory,
                                    item.RelatedAccounts,
                                    model.OperationByUser,
                                    item.SalesCogs,
                                    operationNumber,
                                    item.Date
                                );
                            }
                            operationNumber++;

                        }
                    }

                    // Progress Update
                    updatePagesProgress?.Invoke(pageIds.Count - (i + 1));
                }

                // Verify All Page Handled
                if (updatePagesProgress == null)
                    return true;

                // With a callback, success means GetProductFilterAllV3 now returns an empty list;
                // without one the method has already returned true after the last page.
                return (await GetProductFilterAllV3(model)).Count == 0;
            }
            catch (Exception ex)
            {
                // Movements posted by earlier iterations are not reversed in this method before
                // false is returned.
                Console.WriteLine($"Exception in InventorySpendingV3: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Costing pass over the same pages. Sale details are ordered by their total distributed
        /// quantity, largest first; each lot is posted through KfoubsatMovementToDerivative, and
        /// the summed cost is then posted through CashMovement and SalesCogsMovementToDerivative.
        /// Without a progress callback the method returns true right after the first page.
        /// </summary>
        public async Task<bool> InventorySpendingV2(FilterModelV3 model, Action<int> updatePagesProgress = null)
        {
            try
            {
                var pageIds = await GetPageIdsV3(model);
                var NumberOfInventoryProcess = _context.ErpConfigurations.First().NumberOfInventoryDetailsOfSaleProcess;
                // Begin First Loop
                for (int i = 0; i < pageIds.Count; i++)
                {
                    // Unlike InventorySpendingV3, operationNumber advances once per sale detail
                    // rather than once per lot.
                    int operationNumber = 0;
                    // Get Related Ids
                    model.SaleDetailsIds = await GetProductPageV3(model, pageIds[i]);
                    // Map To Entity and Sort
                    var items = await _context.SaleInvoiceDetailItems
                        .Where(sidi => model.SaleDetailsIds.Contains(sidi.Id))
                        .Select(sidi => new
                        {
                            GainDistributions = sidi.InventoryDetails
                                .Select(spd => new
                                {
                                    FirstSalePrice = spd.SaleInvoiceDetailItem.Item.ItemMeasureUnits.Where(i => i.Quantity == 1).Select(i => i.Price).FirstOrDefault(),
                                    Quantity = -spd.AvailableQuantity,
                                    PurchasePrice = spd.PurchasePrice,
                                    Date = spd.SaleInvoiceDetailItem != null ? spd.SaleInvoiceDetailItem.SaleInvoice.Date : spd.CreatedOn,
                                    ReferenceStockMovementDetailId = spd.ReferenceStockMovementDetailId,
                                    InventoryDetailId = spd.Id,
                                    PurchaseQty = spd.PurchaseInvoicedetailId != null ? spd.PurchaseInvoicedetail.Qty : 0
                                })
                                .ToList(),
                            SaleDetailId = sidi.Id,
                            SaleQuantity = sidi.MaxQty * -1,
                            SalesCogs = sidi.ReferenceAccountMovementDetailId,
                            Date = sidi.SaleInvoice.Date,
                            ReferenceAccountMovementDetailId = sidi.SaleInvoice.ReferenceAccountMovementDetailId,
                            ReferenceAccountMovementId = sidi.SaleInvoice.ReferenceAccountMovementId,
                            MainReferenceAccountMovementId = sidi.SaleInvoice.MainReferenceAccountMovementId,
                            Inventory = new Core.Shared.Update
                            {
                                Id = sidi.SaleInvoice.Inventory.Id,
                                Name = sidi.SaleInvoice.Inventory.Name,
                                HeadCOAId = sidi.SaleInvoice.Inventory.HeadCOA.Id
                            },
                            Cash = new Core.Shared.Update
                            {
                                Id = sidi.SaleInvoice.Account.Id,
                                Name = sidi.SaleInvoice.Account.Name,
                                HeadCOAId = sidi.SaleInvoice.Account.HeadCOA.Id
                            },
                            Item = new Core.Shared.Update
                            {
                                Id = sidi.Item.Id,
                                Name = sidi.Item.Name,
                                HeadCOAId = sidi.Item.ItemType.StockAccount.HeadCOA.Id
                            },
                            RelatedAccounts = sidi.Item.ItemType.StockAccount.RelatedAccounts.Select(ra => new Core.Shared.Update
                            {
                                Id = ra.Id,
                                Name = ra.Name,
                                HeadCOAId = ra.HeadCOA.Id
                            }).ToList()
                        })
                        .OrderByDescending(s => s.GainDistributions.Sum(gd => gd.Quantity) * -1)
                        .ToListAsync();
                    // Begin Second Loop
                    foreach (var item in items)
                    {

                        // availableList holds one entry per lot id, seeded with that lot's
                        // Quantity; a repeated id subtracts its Quantity instead of adding an
                        // entry. Lots whose item has no piece price or whose purchase price is 0
                        // get no entry.
                        var availableList = new List<(Guid id, decimal available)>();

                        foreach (var quantity in item.GainDistributions)
                        {
                            var index = availableList.FindIndex(f => f.id == quantity.InventoryDetailId);

                            if (quantity.FirstSalePrice == 0 || quantity.PurchasePrice == 0)
                                continue;

                            if (index != -1)
                            {
                                availableList[index] = (availableList[index].id, availableList[index].available - quantity.Quantity);
                                continue;
                            }
                            availableList.Add((quantity.InventoryDetailId, quantity.Quantity));
                        }

                        var availableItemQuantity = item.GainDistributions.Sum(gd => gd.Quantity) * -1;
                        var actualItemQty = (decimal)item.SaleQuantity * item.GainDistributions[0].FirstSalePrice;

                        var totalCost = 0m;
                        var defaultCostQty = 0m;

                        foreach (var quantity in item.GainDistributions)
                        {

                            // Distributions with zero Quantity post nothing and leave available
                            // untouched.
                            if (quantity.Quantity == 0)
                                continue;

                            //Get Available Qty Index
                            var availableListIndex = availableList.FindIndex(f => f.id == quantity.InventoryDetailId);

                            // On a lot's first visit available equals Quantity, so the
                            // purchase-price branch posts the full quantity. The 1.00 branch,
                            // which posts only the excess over available, applies once available
                            // has already been reduced. The helper's bool result is kept in
                            // costFlag.
                            var costFlag = availableList[availableListIndex].available < quantity.Quantity ?
                                await KfoubsatMovementToDerivative(
                                        1.00m,
                                        quantity.Quantity - availableList[availableListIndex].available
                                        , quantity.InventoryDetailId,
                                        item.SaleDetailId,
                                        operationNumber,
                                        quantity.Date) : await KfoubsatMovementToDerivative(
                                        quantity.PurchasePrice,
                                        quantity.Quantity,
                                        quantity.InventoryDetailId,
                                        item.SaleDetailId,
                                        operationNumber,
                                        quantity.Date);

                            // When the helper reports false, defaultCostQty is lowered by the same
                            // amount that transactionQty takes below.
                            if (!costFlag)
                                defaultCostQty -= availableList[availableListIndex].available < quantity.Quantity ?
                                    quantity.Quantity - availableList[availableListIndex].available : availableList[availableListIndex].available;

                            // transactionQty is the excess in the 1.00 case and the available
                            // amount otherwise, which on a first visit is the lot's Quantity.
                            var transactionQty = availableList[availableListIndex].available < quantity.Quantity ?
                                quantity.Quantity - availableList[availableListIndex].available : availableList[availableListIndex].available;

                            // When the lot's purchase invoice line had Qty exactly 1, the cost is
                            // also multiplied by the sale quantity: price 2, transaction quantity
                            // 3 and sale quantity 4 add 24 rather than 6. PurchaseQty is 0 for
                            // lots without a purchase invoice detail.
                            if (quantity.PurchaseQty == 1)
                                totalCost += quantity.PurchasePrice * transactionQty * (decimal)item.SaleQuantity;
                            else
                                totalCost += quantity.PurchasePrice * transactionQty;

                            // Update Available Qty
                            availableList[availableListIndex] = (
                                availableList[availableListIndex].id,
                                availableList[availableListIndex].available - quantity.Quantity);
                        }

                        // Cash is posted only for a positive total; the COGS movement below is
                        // posted for any total, zero included, whenever item and inventory are
                        // present.
                        if (item.Cash != null && totalCost > 0 && item.Inventory != null)
                            await CashMovement(
                                totalCost,
                                item.Cash,
                                item.Inventory,
                                model.OperationByUser,
                                item.ReferenceAccountMovementDetailId,
                                item.ReferenceAccountMovementId,
                                item.MainReferenceAccountMovementId,
                                operationNumber,
                                item.Date);
                        if (item.Item != null && item.Inventory != null)
                            await SalesCogsMovementToDerivative(
                                totalCost,
                                item.Item,
                                item.Inventory,
                                item.RelatedAccounts,
                                model.OperationByUser,
                                item.SalesCogs,
                                operationNumber,
                                item.Date);
                        operationNumber++;
                    }
                    // End Second Loop
                    if (updatePagesProgress == null)
                    {
                        // Print
                        return true;
                    }
                    else
                        updatePagesProgress(pageIds.Count - (i + 1));
                }
                // End First Loop

                // Verify All Page Handled
                if (updatePagesProgress == null)
                    return true;

                return (await GetProductFilterAllV3(model)).Count == 0;
            }
            catch (Exception ex)
            {
                var e = ex.Message;

                return true;
            }
        }

        /// <summary>
        /// Posts only the per-lot stock credits: for every distribution of every sale detail on a
        /// page it calls KfoubsatMovementToDerivative2 with the lot's purchase price and negated
        /// quantity, with no cash or COGS movement. There is no exception handling, so a failure
        /// reaches the caller. Without a progress callback it returns true after the first page.
        /// </summary>
        public async Task<bool> InventoryExpenditureFirst(FilterModelV3 model, Action<int> updatePagesProgress = null)
        {
            var pageIds = await GetPageIdsV3(model);

            // Begin First Loop
            for (int i = 0; i < pageIds.Count; i++)
            {
                // operationNumber stays 0 for every call on the page.
                int operationNumber = 0;
                // Get Related Ids
                model.SaleDetailsIds = await GetProductPageV3(model, pageIds[i]);

                // Map To Entity and Sort
                var items = await _context.SaleInvoiceDetailItems
                    .Where(sidi => model.SaleDetailsIds.Contains(sidi.Id))
                    .Select(sidi => new
                    {
                        GainDistributions = sidi.InventoryDetails
                            .Select(spd => new
                            {
                                Qty = -spd.AvailableQuantity,
                                PurchasePrice = spd.PurchasePrice,
                                Date = spd.SaleInvoiceDetailItem != null ? spd.SaleInvoiceDetailItem.SaleInvoice.Date : spd.CreatedOn,
                                ReferenceStockMovementDetailId = spd.ReferenceStockMovementDetailId,
                                InventoryDetailId = spd.Id
                            })
                            .ToList(),
                        SaleDetailId = sidi.Id,
                        SaleQuantity = sidi.MaxQty * -1,
                        SalesCogs = sidi.ReferenceAccountMovementDetailId,
                        Date = sidi.SaleInvoice.Date,
                        Inventory = new Core.Shared.Update
                        {
                            Id = sidi.SaleInvoice.Inventory.Id,
                            Name = sidi.SaleInvoice.Inventory.Name,
                            HeadCOAId = sidi.SaleInvoice.Inventory.HeadCOA.Id
                        },
                        Cash = new Core.Shared.Update
                        {
                            Id = sidi.SaleInvoice.Account.Id,
                            Name = sidi.SaleInvoice.Account.Name,
                            HeadCOAId = sidi.SaleInvoice.Account.HeadCOA.Id
                        },
                        Item = new Core.Shared.Update
                        {
                            Id = sidi.Item.Id,
                            Name = sidi.Item.Name,
                            HeadCOAId = sidi.Item.ItemType.StockAccount.HeadCOA.Id
                        },
                        RelatedAccounts = sidi.Item.ItemType.StockAccount.RelatedAccounts.Select(ra => new Core.Shared.Update
                        {
                            Id = ra.Id,
                            Name = ra.Name,
                            HeadCOAId = ra.HeadCOA.Id
                        })
                        .ToList()
                    })
                    .OrderByDescending(s => s.GainDistributions.Sum(gd => gd.Qty) * -1)
                    .ThenBy(e => e.Date)
                    .ToListAsync();

                // Sale details run largest total quantity first, ties by sale date; each
                // distribution is credited on its own, with no running record of what remains
                // available.
                foreach (var item in items)
                {
                    foreach (var quantity in item.GainDistributions)
                    {

                        // Processing start

                        // Cost/Expense Movement
                        await KfoubsatMovementToDerivative2(
                                quantity.PurchasePrice,
                                quantity.Qty,
                                quantity.InventoryDetailId,
                                item.SaleDetailId,
                                operationNumber,
                                quantity.Date
                );
                    }
                }
                // End Second Loop
                if (updatePagesProgress == null)
                {
                    // Print
                    return true;
                }
                else
                    updatePagesProgress(pageIds.Count - (i + 1));
            }
            // End First Loop

            // Verify All Page Handled
            if (updatePagesProgress == null)
                return true;

            return (await GetProductFilterAllV3(model)).Count == 0;
        }
        #endregion

        #region Transfer
        /// <summary>
        /// Returns the inventories from GetProductFilterAll and, along the way, loads one page of
        /// expiring stock in those inventories into _context.CustomDamageModel. RowCount in the
        /// response is the number of matching lots, not of inventories.
        /// </summary>
        public override async Task<MessageService<IReadOnlyCollection<OutputInventoryModel>>> ReadAll(FilterModelV2 model)
        {
            var input = await GetProductFilterAll(model);

            // The name filter runs in memory with ToLower on both sides. Data in the response
            // still lists every inventory from input, while only the filtered ones limit the lots
            // queried below.
            var inventories = !string.IsNullOrWhiteSpace(model.InventoryName) ? input.Where(i => i.Name
            .ToLower().Contains(model.InventoryName.ToLower())).ToArray() : input.ToArray();

            var inventoryId = inventories.Select(i => i.Id);

            (int, IReadOnlyCollection<CustomDamageModelV3>) items;

            // Lots qualify when they are in a selected inventory, have a normalized expiry date
            // and positive stock, and, when model.Name is given, their item nature's Arabic type
            // or item name contains it, which excludes items without a nature. Quantities are in
            // boxes when BoxSizeQuantity exceeds 1: 30 pieces in boxes of 12 give 2.5, and the int
            // cast on the item's Quantity truncates that to 2.
            var paged = await _context.InventoryDetails
                .Where(id => inventoryId.Contains(id.InventoryId) && id.NormalizedExpiryDate != null
                    && id.AvailableQuantity > 0 &&
                    (string.IsNullOrWhiteSpace(model.Name) || (id.Item != null && id.Item.ItemNature != null
                        && (Convert.ToString(id.Item.ItemNature.ItemNatureTypeAr)
                            .Contains(model.Name) ||
                            Convert.ToString(id.Item.Name)
                            .Contains(model.Name)))))
                .OrderBy(i => i.Item.Name)
                .Select(i => new CustomDamageModelV3
                {
                    Id = i.Id,
                    Item = i.Item == null ? null : new Core.Models.ItemComponent.Item.ItemModelV2
                    {
                        Item = new Core.Shared.KeyValuePair
                        {
                            Key = i.Item.Id,
                            Value = i.Item.Name
                        },
                        ItemNature = i.Item.ItemNature == null ? null : new Core.Models.ItemNature.ItemNatureModel
                        {
                            Id = i.Item.ItemNature.Id,
                            ItemNatureTypeAr = i.Item.ItemNature.ItemNatureTypeAr,
                            ItemNatureTypeEn = i.Item.ItemNature.ItemNatureTypeEn
                        },
                        Quantity = (int)(i.AvailableQuantity /
                        (i.Item.BoxSizeQuantity > 1 ? i.Item.BoxSizeQuantity : 1))
                    },
                    Quantity = i.AvailableQuantity / (i.Item.BoxSizeQuantity > 1 ? i.Item.BoxSizeQuantity : 1),
                    Inventory = i.Inventory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Inventory.Id,
                        Value = i.Inventory.Name
                    } : null,
                    Locker = i.Item != null && i.Item.ThirdCategory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = i.Item.ThirdCategory.Id,
                        Value = i.Item.ThirdCategory.Name
                    } : null,
                    Date = i.NormalizedExpiryDate
                })
                .ApplyFilter(model)
                .ApplySort(model)
                .GetPaged(model.Skip, model.Take);

            // A null page result becomes a count of 0 and a null list.
            items = paged.Result == null ? (0, null) : (paged.RowCount, paged.Result);

            // The page is stored on the context instead of being returned; the response carries
            // only its count.
            _context.CustomDamageModel = items.Item2;

            return new MessageService<IReadOnlyCollection<OutputInventoryModel>> { Data = input.Select(i => new OutputInventoryModel { Key = i.Id, Value = i.Name }).ToArray(), RowCount = items.Item1 };
        }

        /// <summary>
        /// Lists transfer-created lots due for an expense transfer: no sale, gift-claimable,
        /// purchase or receiving-from-gift source, a parent transfer from a healthy inventory type,
        /// an inventory with an expense type and at least one expense debt, and at least
        /// DaysToTransfer days since the newest debt. A newest debt created 10 days ago with
        /// DaysToTransfer 7 qualifies; one created 5 days ago does not.
        /// </summary>
        public async Task<ICollection<SubSupplementModel>> ExpensesTransfer(int skip, int take)
        {
            // The newest debt is found by ordering on CreatedOn and taking the last, twice inside
            // the query, and elapsed days are measured from today's date rather than the current
            // time.
            var items = await _context.InventoryDetails.Where(i => i.SaleInvoiceDetailItemId == null
           && i.GiftFromGiftClaimableDetailId == null
           && i.PurchaseInvoicedetailId == null
           && i.ReceivingFromGiftDetailId == null
           && i.ParentTransfer.Inventory.InventoryType.IsHealthy == true
           && i.Inventory.ExpenseType != ExpenseType.None
           && i.Inventory.ExpensesDebts.Count() != 0 &&
           Convert.ToInt32((DateTime.Today - i.Inventory.ExpensesDebts.OrderBy(e => e.CreatedOn).LastOrDefault().CreatedOn).TotalDays) >= i.Inventory.ExpensesDebts.OrderBy(e => e.CreatedOn).LastOrDefault().DaysToTransfer)
            .Select(i => new SubSupplementModel
            {
                Id = i.Id,
                Item = new Core.Shared.KeyValuePair
                {
                    Key = i.Item.Id,
                    Value = i.Item.Name
                },
                Quantity = i.PurchasePrice,
                Inventory = new Core.Shared.KeyValuePair
                {
                    Key = i.Inventory.Id,
                    Value = i.Inventory.Name
                },
                SubExpenses = new Core.Shared.KeyValuePair
                {
                    Key = i.Inventory.Id,
                    Value = i.Inventory.Name
                }
            })
            .ApplySort(new FilterModel { })
            .GetPaged(skip, take);

            // Quantity carries the lot's PurchasePrice and SubExpenses repeats the inventory. The
            // page is stored on _context.SubSupplementModel and that same collection is returned.
            _context.SubSupplementModel = items.Result;

            return _context.SubSupplementModel;
        }
        /// <summary>
        /// Same shape as ExpensesTransfer for lots held in an unhealthy inventory whose parent
        /// transfer came from a healthy one; the timing rule uses the expense debts of the
        /// inventory's SubSupplementary, which also fills SubExpenses. It writes the same context
        /// property as ExpensesTransfer, so whichever ran last sets its contents.
        /// </summary>
        public async Task<ICollection<SubSupplementModel>> SubSupplementTransfer(int skip, int take)
        {
            var items = await _context.InventoryDetails.Where(i => i.SaleInvoiceDetailItemId == null
            && i.GiftFromGiftClaimableDetailId == null
            && i.Inventory.InventoryType.IsHealthy == false
            && i.ParentTransfer.Inventory.InventoryType.IsHealthy == true
            && i.Inventory.SubSupplementary.ExpensesDebts.Count() != 0
            && i.PurchaseInvoicedetailId == null
           && i.ReceivingFromGiftDetailId == null
            && Convert.ToInt32((DateTime.Today - i.Inventory.SubSupplementary.ExpensesDebts.OrderBy(e => e.CreatedOn).LastOrDefault().CreatedOn).TotalDays) >= i.Inventory.SubSupplementary.ExpensesDebts.OrderBy(e => e.CreatedOn).LastOrDefault().DaysToTransfer)
             .Select(i => new SubSupplementModel
             {
                 Id = i.Id,
                 Item = new Core.Shared.KeyValuePair
                 {
                     Key = i.Item.Id,
                     Value = i.Item.Name
                 },
                 Quantity = i.PurchasePrice,
                 Inventory = new Core.Shared.KeyValuePair
                 {
                     Key = i.InventoryId,
                     Value = i.Inventory.Name
                 },
                 SubExpenses = new Core.Shared.KeyValuePair
                 {
                     Key = i.Inventory.SubSupplementary.Id,
                     Value = i.Inventory.SubSupplementary.Name
                 },
             })
            .ApplySort(new FilterModel { })
            .GetPaged(skip, take);

            _context.SubSupplementModel = items.Result;

            return _context.SubSupplementModel;
        }

        /// <summary>
        /// Counts lots flagged IsTransfer that have no sale link and no parent transfer.
        /// </summary>
        public int FreeProductCount()
        {
            return _context.InventoryDetails.Count(i => i.SaleInvoiceDetailItemId == null && i.ParentTransfer == null && i.IsTransfer == true);
        }

        /// <summary>
        /// Transfers the lots whose ids GetProductPageV3 returns for a page, storing them on
        /// model.ParentTransferIds first. Each lot goes to DoUpdateV3 unless the box check below
        /// holds it back. The return sits inside the page loop, so a call handles only the first
        /// page, and the final false is reached only when there are no pages.
        /// </summary>
        public async Task<(bool, string)> TransferProducts(FilterModelV3 model)
        {

            var pageIds = await GetPageIdsV3(model);
            for (var i = 0; i < pageIds.Count; i++)
            {
                model.ParentTransferIds = await GetProductPageV3(model, pageIds[i]);

                var items = _context.InventoryDetails.Where(inv => model.ParentTransferIds.Contains(inv.Id));

                foreach (var item in items)
                {
                    // The first measure unit with Quantity above 1 is taken as the item's box.
                    var qty = item.Item.ItemMeasureUnits.Where(i => i.Quantity > 1).FirstOrDefault();
                    if (qty != null)
                    {
                        // With Approved true, a lot holding less than one box is described instead
                        // of transferred: 8 pieces with a box of 12 give 8 / 12 ≈ 0.67. Items
                        // without a box unit always go to DoUpdateV3.
                        if (item.AvailableQuantity / qty.Quantity < 1 && model.Approved == true)
                        {
                            // The Arabic message is used only while both error strings are empty;
                            // otherwise an English sentence naming the item and the fractional box
                            // count is appended after a comma.
                            transferErrors = transferErrors == string.Empty && transferOutErrors == string.Empty ?
                                $"لا يمكن جلب  الصنف {item.Item.Name}, لأن عدد العلب الرئيسية غير كافي, الكمية التى سوف يتم تحويلها هى {item.AvailableQuantity / qty.Quantity}"
                                :
                                transferErrors == string.Empty ? transferErrors + $", Not add {item.Item.Name} because this item not enogh outher unit, {item.AvailableQuantity / qty.Quantity} that will transfer." :
                                transferErrors + $", Not add {item.Item.Name} because this item not enogh outher unit, {item.AvailableQuantity / qty.Quantity} that will transfer.";

                            // transferErrorsDetail starts with the first sentence; later sentences
                            // are appended unless the Contains check finds a matching text already
                            // there.
                            transferErrorsDetail = transferErrorsDetail != null ?
                                transferErrorsDetail.Contains($"Not add {item.Item.Name} because this item not enogh outher unit, {item.AvailableQuantity} that will transfer. Approve.") ?
                                transferErrorsDetail :
                                transferErrorsDetail + $", Not add {item.Item.Name} because this item not enogh outher unit, {item.AvailableQuantity / qty.Quantity} that will transfer. Approve." :

                                $"Not add {item.Item.Name} because this item not enogh outher unit, {item.AvailableQuantity / qty.Quantity} that will transfer. Approve.";
                        }
                        else
                        {
                            // The second argument is true only when Approved is null.
                            await DoUpdateV3(item, model.Approved == null);
                        }
                    }
                    else
                    {
                        await DoUpdateV3(item, model.Approved == null);
                    }
                }

                // With Approved set, success means GetIfCountFilterAll now counts zero, returned
                // with transferErrors; with Approved null, the result of SentToFreeProducts is
                // returned with transferOutErrors.
                if (model.Approved != null)
                    return ((await GetIfCountFilterAll(model)) == 0, transferErrors);

                else
                    return (await SentToFreeProducts(), transferOutErrors);
            }

            return (false, transferErrors);
        }

        #endregion
        #region Expiry
        /// <summary>
        /// Expiry autocomplete: one row per lot with a normalized expiry date, matched by item name
        /// or barcode containing model.Name and limited to model.Inventories when that list is not
        /// empty, so an item stocked in several lots can appear several times. Barcode is the
        /// default, non-deleted barcode of the item's Quantity 1 unit.
        /// </summary>
        public async Task<ICollection<Core.Models.ItemModel.AutoCompleteModel>> AutoCompleteV3(FilterModelV2 model)
        {
            var items = await _context.InventoryDetails
                .Where(i => (string.IsNullOrWhiteSpace(model.Name) || i.Item.Name.Contains(model.Name) || i.Item.Barcode.Contains(model.Name))
                && (model.Inventories.Count() == 0 || model.Inventories.Contains(i.InventoryId))
                && i.NormalizedExpiryDate != null)
                .AsNoTracking()
                .Select(i => new Core.Models.ItemModel.AutoCompleteModelV2
                {
                    Item = new Core.Shared.Model
                    {
                        Id = i.Item.Id,
                        Name = i.Item.Name,
                        Barcode = i.Item.ItemMeasureUnits.Where(im => im.Quantity == 1).FirstOrDefault().BarcodesV2.Where(br => br.IsDeleted == false && br.IsDefault).Select(b => b.Value).FirstOrDefault(),
                        Inventory = new Core.Shared.Model
                        {
                            Id = i.Inventory.Id,
                            Name = i.Inventory.Name
                        }
                    }
                }).ApplySort(new FilterModel { })
                .GetPaged(model.Skip, model.Take);

            return items.Result;
        }

        /// <summary>
        /// Counts the rows GetPaged returns for skip 0 and take 25 over all lots with an expiry
        /// date, not the size of the whole query; the projection only shapes those rows.
        /// </summary>
        public async Task<int> AutoCompleteCount()
        {
            var items = await _context.InventoryDetails
                .Where(i => i.NormalizedExpiryDate != null)
                .AsNoTracking()
                .Select(i => new Core.Models.ItemModel.AutoCompleteModelV2
                {
                    Item = new Core.Shared.Model
                    {
                        Id = i.Item.Id,
                        Name = i.Item.Name,
                        Barcode = i.Item.ItemMeasureUnits.Where(im => im.Quantity == 1).FirstOrDefault().BarcodesV2.Where(br => br.IsDeleted == false && br.IsDefault).Select(b => b.Value).FirstOrDefault(),
                        Inventory = new Core.Shared.Model
                        {
                            Id = i.Inventory.Id,
                            Name = i.Inventory.Name
                        }
                    }
                })
                .GetPaged(0, 25);

            return items.Result.Count;
        }
        #endregion
    }
}
