using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.AccountingModels;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Extensions.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using OutputModel = IxdaLor.ERP.Core.Models.InventoryDetails.OutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.InventoryDetails.FilterModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<Core.Entities.InventoryDetails.InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// The adjustment screen's rows: one per batch of the inventory, with the box split, the
        /// default barcode and whether (and when last) the item was adjusted in that inventory.
        /// </summary>
        public async Task<PaginationModel<CustomAdjustmentModelV3>> SearchV3Async(FilterModelV3 model )
        {
            var source = await AdjustmentSourceAsync(model);
            var total = await source.CountAsync();
            var adjustments = _context.ItemDamageDetails.Where(dd => dd.ItemDamage.DamageState == DamageState.Adjustment);

            var data = await source
                .OrderBy(i => i.Item.Name).ThenBy(i => i.ItemExpiryDate)
                .Skip((model.CurrentPage - 1) * model.PageSize)
                .Take(model.PageSize)
                .Select(i => new CustomAdjustmentModelV3
                {
                    InventoryDetailId = i.Id,
                    ExpirationDate = i.ItemExpiryDate,
                    IsTwoMeasureUnits = i.Item.ItemMeasureUnits.Any(mu => mu.Quantity > 1),
                    Inventory = new KeyValuePair { Key = i.InventoryId, Value = i.Inventory.Name },
                    Item = new KeyValuePair { Key = i.ItemId, Value = i.Item.Name },
                    AvailableQuantity = i.AvailableQuantity,
                    QuantityOfPieces = i.Item.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => mu.Quantity).FirstOrDefault(),
                    ItemAdjustment = adjustments.Any(dd => dd.ItemId == i.ItemId && dd.InventoryId == i.InventoryId),
                    Barcode = i.Item.ItemMeasureUnits.Where(mu => mu.Quantity == 1).SelectMany(mu => mu.BarcodesV2).Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                    Category = i.Item.Category.Name,
                    LastAdjustedAt = adjustments.Where(dd => dd.ItemId == i.ItemId && dd.InventoryId == i.InventoryId).Max(dd => (DateTime?)dd.ItemDamage.Date)
                })
                .ToListAsync();

            return new PaginationModel<CustomAdjustmentModelV3> { Data = data, Total = total, CurrentPage = model.CurrentPage, PageSize = model.PageSize };
        }

        /// <summary>
        /// Batches of the chosen inventory narrowed by the filter: the item's locker, finished
        /// batches only when asked, the batches an adjustment number produced, adjusted or not yet
        /// adjusted items (both or neither flag means no such filter), and the item search.
        /// </summary>
        private async Task<IQueryable<InventoryDetail>> AdjustmentSourceAsync(FilterModelV3 model)
        {
            var source = _context.InventoryDetails.Where(i => i.InventoryId == model.InventoryId);
            if (model.LockerId.HasValue)
                source = source.Where(i => i.Item.LockerId == model.LockerId);
            if (!model.ShowFinishedQuntity)
                source = source.Where(i => i.AvailableQuantity > 0);
            if (model.Number > 0)
                source = source.Where(i => i.ItemDamageDetail != null && i.ItemDamageDetail.ItemDamage.Number == model.Number);
            if (model.ShowEditItem != model.ShowNotEditItem)
            {
                var adjusted = _context.ItemDamageDetails.Where(dd => dd.ItemDamage.DamageState == DamageState.Adjustment);
                source = source.Where(i => adjusted.Any(dd => dd.ItemId == i.ItemId && dd.InventoryId == i.InventoryId) == model.ShowEditItem);
            }
            if (!string.IsNullOrWhiteSpace(model.SearchItem))
                source = await ApplyItemSearchAsync(source, model.SearchItem);
            return source;
        }
        /// <summary>
        /// Stock lines filtered by the inventory (Guid.Empty means every inventory), the purchase
        /// date range, the supplier account and the item search (name, barcode or origin number
        /// by SelectedProductSearch). The target shapes each row.
        /// </summary>
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<InventoryDetail, TResult>> target)
        {
            return await Filter(model).OrderByDescending(i => i.Id).Select(target).ToListAsync();
        }

        private IQueryable<InventoryDetail> Filter(FilterModel model)
        {
            var q = _context.InventoryDetails.AsNoTracking().Where(i => i.AvailableQuantity != 0);
            if (model.SearchInventoryId != Guid.Empty)
                q = q.Where(i => i.InventoryId == model.SearchInventoryId);
            // Both ends of the range are whole days; a null end leaves that side open.
            if (model.StartDate.HasValue)
                q = q.Where(i => i.PurchaseInvoicedetail.PurchaseInvoice.Date.Date >= model.StartDate.Value.Date);
            if (model.EndDate.HasValue)
                q = q.Where(i => i.PurchaseInvoicedetail.PurchaseInvoice.Date.Date <= model.EndDate.Value.Date);
            if (model.AccountId.HasValue)
                q = q.Where(i => i.PurchaseInvoicedetail.PurchaseInvoice.TargetAccountId == model.AccountId.Value);

            var term = (model.SelectedProductSearch == ProductSearch.ByBarcode ? model.ItemBarcode : model.SearchItem)?.Trim().ToLower();
            if (!string.IsNullOrEmpty(term))
            {
                q = model.SelectedProductSearch switch
                {
                    ProductSearch.ByBarcode => q.Where(i => i.Item.ItemMeasureUnits.Any(mu => mu.BarcodesV2.Any(b => b.Value == term))),
                    ProductSearch.OrigenNumber => q.Where(i => i.Item.OrigenNumber != null && i.Item.OrigenNumber.Name.Contains(term)),
                    _ => q.Where(i => i.Item.NameLower.Contains(term))
                };
            }
            return q;
        }

        /// <summary>
        /// One stock line with its purchase invoice, costs, expiry, inventory and the item's units.
        /// </summary>
        private static readonly Expression<Func<InventoryDetail, OutputModel>> ToOutputModel = i => new OutputModel
        {
            Id = i.Id,
            Item = new KeyValuePair { Key = i.ItemId, Value = i.Item.Name },
            Quantity = i.AvailableQuantity,
            PurchaseInvoiceNumber = i.PurchaseInvoicedetail != null ? i.PurchaseInvoicedetail.PurchaseInvoice.Number : 0,
            PurchasePrice = i.PurchasePrice,
            PurchaseExpenses = i.PurchaseExpenses,
            ItemExpiryDate = i.ItemExpiryDate,
            InventoryName = i.Inventory.Name,
            PurchaseInvoiceDetailId = i.PurchaseInvoicedetailId ?? Guid.Empty,
            NumberAlarmDays = i.Item.NumberAlarmDays,
            MeasureUnits = i.Item.ItemMeasureUnits.Select(mu => new ItemMeasureUnitModel
            {
                MeasureUnit = new KeyValuePair { Key = mu.MeasureUnit.Id, Value = mu.MeasureUnit.Name },
                Quantity = mu.Quantity,
                Price = mu.Price,
                Barcode = mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                LastPurchasePrice = mu.LastPurchasePrice,
                SecondPrice = mu.SecondPrice,
                ThirdPrice = mu.ThirdPrice
            }).ToList()
        };

        public async Task<IEnumerable<OutputModel>> SearchAsync(FilterModel model)
        {
            return await Filter(model).OrderBy(i => i.Item.Name).Select(ToOutputModel).ToListAsync();
        }

        /// <summary>
        /// Stock lines of items with alarm days: with isExpiry the lines already expired, otherwise
        /// those expiring within the item's NumberAlarmDays. Only dates are compared.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetExpirationAlertItemAsync<TResult>(Expression<Func<InventoryDetail, TResult>> target,bool isExpiry)
        {
            return await ExpirationAlert(isExpiry).Select(target).ToListAsync();
        }

        private IQueryable<InventoryDetail> ExpirationAlert(bool isExpiry)
        {
            var today = DateTime.Now.Date;
            var q = _context.InventoryDetails.AsNoTracking()
                .Where(i => i.AvailableQuantity > 0 && i.ItemExpiryDate != null && i.Item.NumberAlarmDays > 0);
            return isExpiry
                ? q.Where(i => i.ItemExpiryDate!.Value.Date <= today).OrderBy(i => i.ItemExpiryDate)
                : q.Where(i => i.ItemExpiryDate!.Value.Date > today
                               && i.ItemExpiryDate!.Value.Date <= today.AddDays(i.Item.NumberAlarmDays)).OrderBy(i => i.ItemExpiryDate);
        }

        public async Task<IEnumerable<OutputModel>> GetExpirationAlertItemAsync(bool isExpiry)
        {
            return await ExpirationAlert(isExpiry).Select(ToOutputModel).ToListAsync();
        }

        public async Task<IEnumerable<ItemNearFinishModel>> GetItemNearFinishAsync(Guid? departmentId = null)
        {
            // Includes load Item with its units, the purchase invoice chain down to TargetAccount,
            // and Inventory, because the grouping after this reads them as objects. Only items
            // with AlertInSales set and MinimumQuantity above zero are considered.
            var query = _context.InventoryDetails.Include(p=>p.Item).ThenInclude(p=>p.ItemMeasureUnits).ThenInclude(p=>p.MeasureUnit)
                .Include(p=>p.PurchaseInvoicedetail)
                .ThenInclude(p=>p.PurchaseInvoice)
                .ThenInclude(p=>p.TargetAccount).Include(p=>p.Inventory).Where(p=>p.Item.AlertInSales  && p.Item.MinimumQuantity>0);
            // With no department given, entries from every department are pooled into one total
            // per item.
            if (departmentId.HasValue)
            {
                query = query.Where(p=>p.Inventory.DepartmentId ==  departmentId);
            }
            // The group filter and projection run in memory after ToListAsync, because grouping by
            // the Item entity and reading ItemMeasureUnits is done on loaded objects. Because rows
            // come sorted by ItemExpiryDate descending, g.First() takes the entry with the latest
            // expiry, so ExpiryDate, TargetAccountName and PicePrice all come from that one entry.
            // An item shows only when its total is above zero and at or below MinimumQuantity:
            // with MinimumQuantity 10, entries of 4 and 5 (total 9) show, but a total of 0 or 12
            // does not.
            var list= (await query.OrderByDescending(p=>p.ItemExpiryDate).ToListAsync()).GroupBy(p=>p.Item).Where(g=>g.Sum(p=>p.AvailableQuantity)>0&& g.Sum(p => p.AvailableQuantity) <= g.Key.MinimumQuantity)
                .Select(g => new ItemNearFinishModel { ExpiryDate =g.First().ItemExpiryDate, Name=g.Key.Name,Quantity=g.Sum(k=>k.AvailableQuantity).TrimDecimal(), TargetAccountName=g.First().PurchaseInvoicedetail?.PurchaseInvoice?.TargetAccount?.Name??string.Empty, Item = new Core.Shared.KeyValuePair { Key = g.Key.Id, Value = g.Key.Name },
                    MeasureUnit =new Core.Shared.KeyValuePair { Key= g.Key.ItemMeasureUnits.Where(i=>i.Quantity==1).FirstOrDefault()?.MeasureUnitId?? Guid.Empty, Value= g.Key.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault()?.MeasureUnit?.Name?? string.Empty },PicePrice=g.First().PurchasePrice }).ToList();
            return list;
        }
        /// <summary>
        /// Stock value per item, the piece priced by the calculation type: the plain average of
        /// the item's batch prices, the real cost of the pieces left (their own batch prices), or
        /// the item's last purchase price. Box figures use the item's first box unit.
        /// </summary>
        public async Task<IEnumerable<InventoriesPriceModel>> CalculateInventoriesPrice(CalculationType calculationType)
        {
            var items = await _context.InventoryDetails.IgnoreQueryFilters()
                .GroupBy(d => new { d.ItemId, d.Item.Name })
                .Select(g => new
                {
                    g.Key.ItemId,
                    g.Key.Name,
                    Quantity = g.Sum(d => d.AvailableQuantity),
                    AveragePrice = g.Average(d => d.PurchasePrice),
                    RealValue = g.Sum(d => d.AvailableQuantity * d.PurchasePrice),
                    LastPrice = _context.ItemMeasureUnits.Where(mu => mu.ItemId == g.Key.ItemId && mu.Quantity == 1).Select(mu => mu.LastPurchasePrice).FirstOrDefault(),
                    BoxSize = _context.ItemMeasureUnits.Where(mu => mu.ItemId == g.Key.ItemId && mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => mu.Quantity).FirstOrDefault()
                })
                .Where(x => x.Quantity != 0)
                .OrderBy(x => x.Name)
                .ToListAsync();

            return items.Select(x =>
            {
                var piecePrice = calculationType switch
                {
                    CalculationType.Average => x.AveragePrice,
                    CalculationType.RealPrice => x.RealValue / x.Quantity,
                    _ => x.LastPrice
                };
                var boxSize = x.BoxSize > 0 ? x.BoxSize : 1;
                return new InventoriesPriceModel
                {
                    ProductId = x.ItemId,
                    ProductName = x.Name,
                    PicesQuantity = x.Quantity,
                    PicesPrice = piecePrice,
                    BoxQuantity = x.Quantity / boxSize,
                    BoxPrice = piecePrice * boxSize,
                    TotalPicesPrice = x.Quantity * piecePrice,
                    TotalBoxPrice = x.Quantity * piecePrice
                };
            }).ToList();
        }

        public async Task<decimal> GetInventoriesPriceAsync(CalculationType calculationType)
        {
            return (await CalculateInventoriesPrice(calculationType)).Sum(r => r.TotalPicesPrice);
        }

        /// <summary>
        /// Sales picker by name. A term of digits only is matched against the item number; AnyWord
        /// matches names holding any single word; IncludeSpace also matches with the spaces left
        /// out. With inclusive, items without stock in the inventory are listed too.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetItemsByNameAsync(string name, Guid inventoryId, bool inclusive = false, bool IncludeSpace = false, bool AnyWord = false, CancellationToken cancellationToken = default)
        {
            var term = (name ?? string.Empty).Trim().ToLower();
            // An empty or blank term matches nothing.
            if (term.Length == 0)
                return new List<SalesModel>();

            IQueryable<Item> items = _context.Items;
            if (term.All(char.IsDigit))
            {
                items = items.Where(i => i.ItemNumber.ToString().Contains(term));
            }
            else if (AnyWord)
            {
                // Splitting with RemoveEmptyEntries keeps an empty word, which would match every
                // name, out of the search.
                var anyWord = PredicateBuilder.New<Item>(false);
                foreach (var word in term.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    var w = word;
                    anyWord = anyWord.Or(i => i.NameLower.Contains(w));
                }
                items = items.Where(anyWord);
            }
            else if (IncludeSpace)
            {
                var compact = term.Replace(" ", "");
                items = items.Where(i => i.NameLower.Contains(term) || i.NameLower.Replace(" ", "").Contains(compact));
            }
            else
            {
                items = items.Where(i => i.NameLower.Contains(term));
            }

            return await ToSalesModelsAsync(items, inventoryId, inclusive, cancellationToken);
        }
        /// <summary>
        /// Sales picker by origin number: items whose origin number holds the text and that have
        /// stock in the inventory.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> AdvancedSearchOrigenNumberAsync(string name, Guid inventoryId)
        {
            var items = _context.Items.Where(i => i.OrigenNumber != null && i.OrigenNumber.Name.Contains(name));
            return await ToSalesModelsAsync(items, inventoryId, inclusive: false, CancellationToken.None);
        }

        /// <summary>
        /// The sales picker rows of the matched items: one row per item with its stock in the
        /// inventory, sale and last purchase prices of the piece and the box, and every unit.
        /// Without inclusive only items holding stock there are listed; at most 900, by name.
        /// </summary>
        private async Task<IEnumerable<SalesModel>> ToSalesModelsAsync(IQueryable<Item> items, Guid inventoryId, bool inclusive, CancellationToken cancellationToken)
        {
            var stock = _context.InventoryDetails.Where(d => d.InventoryId == inventoryId);
            if (!inclusive)
                items = items.Where(i => stock.Any(d => d.ItemId == i.Id && d.AvailableQuantity != 0));

            return await items.AsNoTracking()
                .Where(i => !i.IsDeleted)
                .OrderBy(i => i.Name)
                .Take(900)
                .Select(i => new SalesModel
                {
                    Item = new KeyValuePair { Key = i.Id, Value = i.Name },
                    IsAlertInSale = i.AlertInSales,
                    AllAvailableQuantity = stock.Where(d => d.ItemId == i.Id).Sum(d => (decimal?)d.AvailableQuantity) ?? 0,
                    BoxSizeQuantity = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => mu.Quantity).FirstOrDefault(),
                    SalePrice = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).Select(mu => mu.Price).FirstOrDefault(),
                    SalePriceBoxSize = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => mu.Price).FirstOrDefault(),
                    LastPurchasePrice = i.ItemMeasureUnits.Where(mu => mu.Quantity == 1).Select(mu => mu.LastPurchasePrice).FirstOrDefault(),
                    LastPurchasePriceBoxSize = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).OrderBy(mu => mu.Quantity).Select(mu => mu.LastPurchasePrice).FirstOrDefault(),
                    Locker = i.Locker != null ? i.Locker.Name : null,
                    ThirdCategory = i.Category.Name,
                    MeasureUnites = i.ItemMeasureUnits.OrderBy(mu => mu.Quantity).Select(mu => new ItemUnitsModel
                    {
                        Id = mu.MeasureUnit.Id,
                        Name = mu.MeasureUnit.Name,
                        Barcode = mu.BarcodesV2.Where(b => b.IsDefault).Select(b => b.Value).FirstOrDefault(),
                        Price = mu.Price,
                        SecondPrice = mu.SecondPrice,
                        ThirdPrice = mu.ThirdPrice,
                        PiceQuantity = mu.Quantity
                    }).ToList()
                })
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Sums AvailableQuantity across all units and batches of the item in one inventory,
        /// including soft-deleted rows. An empty match sums to 0.
        /// </summary>
        public async Task<decimal> GetItemAvailableQuantityAsync(Guid inventoryId, Guid itemId)
            => await _context.InventoryDetails.IgnoreQueryFilters().Where(i => i.InventoryId == inventoryId && i.ItemId == itemId).SumAsync(i => i.AvailableQuantity);
        /// <summary>
        /// Same total as above but across every inventory.
        /// </summary>
        public async Task<decimal> GetGlobalOnHandBaseQuantityAsync(Guid itemId,  CancellationToken cancellationToken = default)
        {
            return await _context.InventoryDetails
                                 .IgnoreQueryFilters()
                                 .Where(i => i.ItemId == itemId)
                                 .SumAsync(i => i.AvailableQuantity, cancellationToken);
        }

        private static readonly ConcurrentDictionary<string, int> _barcodesNumericByDatabase = new();

        /// <summary>
        /// One row per item of the filtered batches: the batch with the nearest expiry (undated
        /// batches last) carrying the item's whole quantity in the inventory. Items are paged by name.
        /// </summary>
        public async Task<PaginationModel<CustomDamageModelV3>> SearchItemAggregatedV3Async(FilterModelV3 model)
        {
            var source = await AdjustmentSourceAsync(model);
            var itemIds = source.Select(i => i.ItemId).Distinct();
            var total = await itemIds.CountAsync();

            var pageIds = await _context.Items
                .Where(i => itemIds.Contains(i.Id))
                .OrderBy(i => i.Name)
                .Skip((model.CurrentPage - 1) * model.PageSize)
                .Take(model.PageSize)
                .Select(i => i.Id)
                .ToListAsync();

            var rows = await source.Where(i => pageIds.Contains(i.ItemId)).Select(AsItemDamage.DamageModelV2).ToListAsync();
            var data = rows
                .GroupBy(r => r.Item.Item.Key)
                .OrderBy(g => pageIds.IndexOf(g.Key))
                .Select(g =>
                {
                    var nearest = g.OrderBy(r => r.ExpirationDate == null).ThenBy(r => r.ExpirationDate).First();
                    var row = ToV3(nearest);
                    row.Quantity = g.Sum(r => r.Quantity);
                    return row;
                })
                .ToList();

            return new PaginationModel<CustomDamageModelV3> { Data = data, Total = total, CurrentPage = model.CurrentPage, PageSize = model.PageSize };
        }

        /// <summary>
        /// The V3 row is the V2 row under another name: every member is copied.
        /// </summary>
        private static CustomDamageModelV3 ToV3(CustomDamageModelV2 row) => new()
        {
            Id = row.Id,
            Inventory = row.Inventory,
            Item = row.Item,
            Locker = row.Locker,
            ExpirationDate = row.ExpirationDate,
            Quantity = row.Quantity,
            InventoryDetailId = row.InventoryDetailId,
            ItemAdjustment = row.ItemAdjustment,
            MeasureUnits = row.MeasureUnits
        };

        /// <summary>
        /// Returns batches with stock above zero in the order: entries with an expiry date first,
        /// then earliest expiry, then insertion order (ids are generated sequentially). Entries with
        /// no expiry date come last.
        /// </summary>
        public async Task<IEnumerable<InventoryDetail>> GetBatchesForItemInInventoryAsync(Guid itemId, Guid inventoryId)
        {
            return await _context.InventoryDetails.IgnoreQueryFilters()
                .Where(i => i.ItemId == itemId && i.InventoryId == inventoryId && i.AvailableQuantity > 0)
                .OrderBy(i => i.ItemExpiryDate == null)
                .ThenBy(i => i.ItemExpiryDate)
                .ThenBy(i => i.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Sales picker by barcode: a unit's barcode equal to the text, or a positive item number
        /// equal to it, among items with stock in the inventory.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetItemsByBarCodeAsync(string barcode, Guid inventoryId, CancellationToken cancellationToken = default)
        {
            var term = (barcode ?? string.Empty).Trim();
            int.TryParse(term, out var number);
            var items = _context.Items.Where(i =>
                i.ItemMeasureUnits.Any(mu => mu.BarcodesV2.Any(b => b.Value == term)) || (number > 0 && i.ItemNumber == number));
            return await ToSalesModelsAsync(items, inventoryId, inclusive: false, cancellationToken);
        }

        
        /// <summary>
        /// This overload uses a plain Contains on the name, with no number detection or space handling.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetItemsByNameAsync(string name, Guid inventoryId)
        {
            var term = (name ?? string.Empty).ToLower();
            return await ToSalesModelsAsync(_context.Items.Where(i => i.NameLower.Contains(term)), inventoryId, inclusive: false, CancellationToken.None);
        }

        /// <summary>
        /// Items with stock in another inventory and none in the main one, with the quantity held
        /// elsewhere; allowedDepartmentIds, when given, limits the other inventories to those
        /// departments.
        /// </summary>
        public async Task<IEnumerable<DailySalesReportModel>> GetItemsThatNotAvailableInMainInventoryAndAvailableInOther(Guid mainInventoryId, IReadOnlyCollection<Guid>? allowedDepartmentIds = null)
        {
            var others = _context.InventoryDetails.Where(d => d.InventoryId != mainInventoryId && d.AvailableQuantity > 0);
            if (allowedDepartmentIds is { Count: > 0 })
            {
                var deptIds = allowedDepartmentIds.ToList();
                others = others.Where(d => d.Inventory.DepartmentId.HasValue && deptIds.Contains(d.Inventory.DepartmentId.Value));
            }

            return await others
                .Where(d => !_context.InventoryDetails.Any(m => m.InventoryId == mainInventoryId && m.ItemId == d.ItemId && m.AvailableQuantity > 0))
                .GroupBy(d => new { d.ItemId, d.Item.ItemNumber, d.Item.Name })
                .Select(g => new DailySalesReportModel
                {
                    ItemNumber = g.Key.ItemNumber,
                    ItemName = g.Key.Name,
                    ItemBarcode = string.Empty,
                    BoxSizeQuantity = _context.ItemMeasureUnits.Where(mu => mu.ItemId == g.Key.ItemId && mu.Quantity > 1).Select(mu => mu.Quantity).FirstOrDefault(),
                    AvailableQuantity = g.Sum(d => d.AvailableQuantity)
                })
                .OrderBy(r => r.ItemName)
                .ToListAsync();
        }
    }
}
