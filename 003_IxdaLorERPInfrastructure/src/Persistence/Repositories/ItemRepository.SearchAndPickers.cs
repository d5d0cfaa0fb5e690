/*
 * Read-only item queries behind listings, search boxes, purchase and sales pickers, and a per-item
 * sales and returns summary over a date range. SearchAsync builds one LinqKit predicate from the
 * filter model and hands it to GetPaginateItemAsync, which counts and pages the matches. Most
 * picker lookups share one pattern: keep non-deleted items, order by name, optionally narrow by a
 * name, barcode or origin-number term, cap the rows, then project inside the query. The generic
 * overloads take the projection as an expression so EF Core can turn the caller's shape into SQL.
 * The two shorter GetPurchaseItem overloads forward to the three-argument one.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.Enum;
using System.Runtime.CompilerServices;
using IxdaLor.ERP.Core.Entities;
using Microsoft.Data.SqlClient.DataClassification;
using Microsoft.EntityFrameworkCore.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using FilterModel = IxdaLor.ERP.Core.Models.ItemComponent.FilterModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class ItemRepository : Repository<Item>, IItemRepository
    {
        /// <summary>
        /// Pages are 1-based: skip is (CurrentPage - 1) * PageSize, so page 3 with a page size of
        /// 20 skips 40 rows and returns rows 41 to 60. No IsDeleted condition is applied here, so
        /// only the predicate narrows the rows, and a null predicate matches every item.
        /// </summary>
        public async Task<PaginationModel<Core.Models.ItemComponent.Item.IndexModel>> GetPaginateItemAsync(FilterModel model, Expression<Func<Item, bool>> predicate = null)
        {
            var skip = (model.CurrentPage - 1) * model.PageSize;
            var items = _context.Items.AsNoTracking().Include(i => i.Category).Where(predicate ?? (i => true));
            // The count runs on the filtered query before Skip and Take, so Total is the number of
            // all matches, not the size of the returned page.
            var total = await items.CountAsync();
            // Ordering by Number comes after the projection and before Skip and Take, so paging
            // follows item number order.
            var data = await items.Select(i => new Core.Models.ItemComponent.Item.IndexModel
            {
                Id = i.Id,
                Name = i.Name,
                Number = i.ItemNumber,
                Country = i.Country,
                Sizelevel = i.Sizelevel,
                CategoryName = i.Category.Name,
                Tariff = i.Tariff,
                IsSizing = i.IsSizing
            }).OrderBy(i => i.Number).Skip(skip).Take(model.PageSize).ToListAsync();
            return new PaginationModel<Core.Models.ItemComponent.Item.IndexModel>() { Data = data, Total = total};
        }

        /// <summary>
        /// The item list narrowed by each filter that is set: name and tariff, country and category
        /// by containment, number and barcode (any unit's barcode) exactly, and items without an
        /// image; paged as GetPaginateItemAsync pages.
        /// </summary>
        public Task<PaginationModel<Core.Models.ItemComponent.Item.IndexModel>> SearchAsync(FilterModel model, Expression<Func<Item, bool>> predicate = null)
        {
            // The caller's predicate, or a match-all one, seeds the LinqKit builder, and each set
            // filter is ANDed onto it, which leaves one expression tree that EF Core can
            // translate.
            var filter = PredicateBuilder.New<Item>(predicate ?? (i => true));
            // Name and Search both test NameLower against a lower-cased term, and together they
            // must both match: Name "soap" with Search "bar" keeps only names containing both
            // "soap" and "bar".
            if (!string.IsNullOrWhiteSpace(model.Name))
                filter = filter.And(i => i.NameLower.Contains(model.Name.ToLower()));
            if (!string.IsNullOrWhiteSpace(model.Search))
                filter = filter.And(i => i.NameLower.Contains(model.Search.ToLower()));
            if (model.ItemNumber.HasValue)
                filter = filter.And(i => i.ItemNumber == model.ItemNumber.Value);
            // The barcode must equal either the unit's Barcode column or one of its BarcodesV2
            // values exactly; a part of a barcode does not match.
            if (!string.IsNullOrWhiteSpace(model.Barcode))
                filter = filter.And(i => i.ItemMeasureUnits.Any(mu => mu.Barcode == model.Barcode || mu.BarcodesV2.Any(b => b.Value == model.Barcode)));
            // Tariff, Country and CategoryName use Contains without lowering either side, so
            // whether case matters is left to the database collation.
            if (!string.IsNullOrWhiteSpace(model.Tariff))
                filter = filter.And(i => i.Tariff.Contains(model.Tariff));
            if (!string.IsNullOrWhiteSpace(model.Country))
                filter = filter.And(i => i.Country.Contains(model.Country));
            if (!string.IsNullOrWhiteSpace(model.CategoryName))
                filter = filter.And(i => i.Category.Name.Contains(model.CategoryName));
            // WithoutImage is nullable; only true adds the filter, while false and null both leave
            // items with and without images in the result.
            if (model.WithoutImage == true)
                filter = filter.And(i => i.Image == null);
            // The paging task is returned without awaiting it here, so the result and any
            // exception come straight from GetPaginateItemAsync.
            return GetPaginateItemAsync(model, filter);
        }

        /// <summary>
        /// Returns at most 20 non-deleted items in name order, shaped by the caller's projection; a
        /// blank name gives the first 20 by name.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetPurchaseItemByNameAsync<TResult>(string itemName, Expression<Func<Item, TResult>> target)
        {
            IQueryable<Item> items = _context.Items.AsNoTracking().Where(i => i.IsDeleted == false).OrderBy(i => i.Name);

            if (!string.IsNullOrWhiteSpace(itemName))
            {
                // The term is lower-cased and matched against NameLower, which makes the name test
                // case-insensitive.
                items = items.Where(c => c.NameLower.Contains(itemName.ToLower()));
            }

            return await items
                .Select(target)
                .Take(20)
                .ToListAsync();
        }

        /// <summary>
        /// Like GetPurchaseItemByNameAsync, but a term also finds an item when it exactly equals
        /// one of that item's barcodes on any unit.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetPurchaseItemByNameOrBarcodeAsync<TResult>(string term, Expression<Func<Item, TResult>> target)
        {
            IQueryable<Item> items = _context.Items.AsNoTracking().Where(i => i.IsDeleted == false).OrderBy(i => i.Name);

            if (!string.IsNullOrWhiteSpace(term))
            {
                // Only the name test uses the lowered term; barcodes are compared with the term as
                // typed. For "ABC12", names are searched for "abc12" while barcodes must equal
                // "ABC12".
                var t = term.ToLower();
                items = items.Where(c => c.NameLower.Contains(t) || c.ItemMeasureUnits.Any(mu => mu.Barcode == term || mu.BarcodesV2.Any(b => b.Value == term)));
            }

            return await items
            .Select(target)
            .Take(20)
            .ToListAsync();
        }

        /// <summary>
        /// Every matching item comes back with each of its measure units and that unit's purchase
        /// and sale prices. The projection runs in the query, so no entities are loaded.
        /// </summary>
        public async Task<List<MeasureUnitWQuntityModel>> GetPurchaseModelItem(string itemName)
        {
            try
            {
                // Non-deleted items whose name contains itemName are returned with all of their
                // units and no row limit; an empty itemName matches every item.
                var term = string.IsNullOrWhiteSpace(itemName) ? null : itemName.ToLower();
                // Here the name is lowered in the query itself instead of being read from
                // NameLower, and a null term short-circuits the condition so that every
                // non-deleted item passes.
                return await _context.Items.AsNoTracking().Where(i => i.IsDeleted == false && (term == null || i.Name.ToLower().Contains(term))).Select(item => new MeasureUnitWQuntityModel
                {
                    AlertInPurchase = item.AlertInPurchase,
                    Item = new KeyValuePair()
                    {
                        Key = item.Id,
                        Value = item.Name,
                    },
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                    {
                        MeasureUnit = new KeyValuePair()
                        {
                            Key = itemUnit.MeasureUnit.Id,
                            Value = itemUnit.MeasureUnit.Name,
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    }).ToList(),
                })
                .ToListAsync();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A call that passes only a name binds to this overload, because C# prefers the overload
        /// that needs no default arguments over the one below.
        /// </summary>
        public async Task<ICollection<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName)
        {
            return await GetPurchaseItem(itemName, null, default);
        }

        public async Task<ICollection<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName, CancellationToken cancellationToken = default)
        {
            return await GetPurchaseItem(itemName, null, cancellationToken);
        }

        /// <summary>
        /// Unlike GetPurchaseItem, the name filter always applies and there is no Take, so every
        /// matching non-deleted item is returned. Each unit's Barcode is the value of a BarcodesV2
        /// entry marked IsDefault, or null when no entry is marked. With several default entries,
        /// an unordered FirstOrDefault may return any of them.
        /// </summary>
        public async Task<ICollection<MeasureUnitWQuntityModelCostom>> GetItemByNameAsync(string itemName, CancellationToken cancellationToken = default)
        {

            return await _context.Items.AsNoTracking()
                .Where(i => i.Name.ToLower().Contains(itemName.ToLower()))
                .Include(item => item.ItemMeasureUnits)
                .ThenInclude(itemMeasureUnits => itemMeasureUnits.MeasureUnit)
                .Where(i => !i.IsDeleted)
                .OrderBy(i => i.Name)
                .Select(item => new MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair()
                    {
                        Key = item.Id,
                        Value = item.Name,
                    },
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing=item.IsSizing,
                    OrigenNumber=item.OrigenNumber.Name,
                    ItemColor=item.ItemColor,
                    ItemSize=item.ItemSize,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new Core.Models.ItemComponent.MeasureUnit.MeasureUnitModel
                        {
                            MeasureUnit = new KeyValuePair()
                            {
                                Key = itemUnit.MeasureUnit.Id,
                                Value = itemUnit.MeasureUnit.Name,
                            },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                            SalsePrice = itemUnit.Price,
                            QuantityOfBox = itemUnit.Quantity,
                            SecondPrice= itemUnit.SecondPrice,
                            ThirdPrice= itemUnit.ThirdPrice,
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                    }).ToList(),
                }).ToListAsync();
        }

        /// <summary>
        /// Returns at most 30 non-deleted items in name order, each with its origin number name,
        /// colour, size and every unit with its prices. A blank name lists the first 30 items.
        /// DisplayText is always the item name here.
        /// </summary>
        public async Task<ICollection<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName, ItemStatus? itemStatus, CancellationToken cancellationToken = default)
        {

            IQueryable<Item> items = _context.Items.AsNoTracking()
                 .Include(i => i.OrigenNumber)
                .Where(i => i.IsDeleted == false).OrderBy(i => i.Name);

            if (!string.IsNullOrWhiteSpace(itemName))
            {
                items = items.Where(c => c.Name.ToLower().Contains(itemName.ToLower()));
            }

            return await items.Select(item => new MeasureUnitWQuntityModelCostom
            {
                Item = new KeyValuePair()
                {
                    Key = item.Id,
                    Value = item.Name,                   
                },
                AlertInPurchase = item.AlertInPurchase,
                IsSizing = item.IsSizing,
                OrigenNumber = item.OrigenNumber.Name,
                ItemColor = item.ItemColor,
                ItemSize = item.ItemSize,
                DisplayText = item.Name,
               
                ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitCostom
                {
                    MeasureUnit = new Core.Models.ItemComponent.MeasureUnit.MeasureUnitModel
                    {
                        MeasureUnit = new KeyValuePair()
                        {
                            Key = itemUnit.MeasureUnit.Id,
                            Value = itemUnit.MeasureUnit.Name,
                        },
                        Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                        SalsePrice = itemUnit.Price,
                        QuantityOfBox = itemUnit.Quantity,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    },
                    Quantity = itemUnit.Quantity,
                    Price = itemUnit.Price,
                    LastPurchasePrice = itemUnit.LastPurchasePrice,
                }).ToList(),
            }).Take(30).ToListAsync();
        }

        /// <summary>
        /// The same projection and 30-row cap as the three-argument overload, but the search field
        /// follows productSearch.
        /// </summary>
        public async Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName, ProductSearch productSearch)
        {

            IQueryable<Item> items = _context.Items.AsNoTracking()
               .Include(i => i.OrigenNumber)
              .Where(i => i.IsDeleted == false).OrderBy(i => i.Name);

            // Only ByName and OrigenNumber narrow the results; any other ProductSearch
            // value returns the first 30 non-deleted items unfiltered.
            if (productSearch == ProductSearch.ByName)
            {
                if (!string.IsNullOrWhiteSpace(itemName))
                {
                    items = items.Where(c => c.Name.ToLower().Contains(itemName.ToLower()));
                }
            }
            else if (productSearch == ProductSearch.OrigenNumber)
            {
                if (!string.IsNullOrWhiteSpace(itemName))
                {
                    // With OrigenNumber, "ab12" matches any item whose origin number name contains
                    // "ab12" in any case.
                    items = items.Where(c => c.OrigenNumber.Name.ToLower().Contains(itemName.ToLower()));
                }
            }            
           

            // DisplayText is the item name only for ByName. Every other productSearch value,
            // including those that do not filter, labels rows with the origin number name.
            return await items.Select(item => new MeasureUnitWQuntityModelCostom
            {
                Item = new KeyValuePair()
                {
                    Key = item.Id,
                    Value = item.Name,
                },
                AlertInPurchase = item.AlertInPurchase,
                IsSizing = item.IsSizing,
                OrigenNumber = item.OrigenNumber.Name,
                ItemColor = item.ItemColor,
                ItemSize = item.ItemSize,
                DisplayText = productSearch == ProductSearch.ByName ? item.Name : item.OrigenNumber.Name,
                
                ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitCostom
                {
                    MeasureUnit = new Core.Models.ItemComponent.MeasureUnit.MeasureUnitModel
                    {
                        MeasureUnit = new KeyValuePair()
                        {
                            Key = itemUnit.MeasureUnit.Id,
                            Value = itemUnit.MeasureUnit.Name,
                        },
                        Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                        SalsePrice = itemUnit.Price,
                        QuantityOfBox = itemUnit.Quantity,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    },
                    Quantity = itemUnit.Quantity,
                    Price = itemUnit.Price,
                    LastPurchasePrice = itemUnit.LastPurchasePrice,
                }).ToList(),
            }).Take(30).ToListAsync();
        }

        /// <summary>
        /// Returns at most 30 non-deleted items in name order whose origin number name contains the
        /// term in any case, shaped by the caller's projection.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetPurchaseOrigenNumber<TResult>(string origenNumber, Expression<Func<Item, TResult>> target)
        {
            IQueryable<Item> items = _context.Items.AsNoTracking().Where(i => i.IsDeleted == false).OrderBy(i => i.Name);

            if (!string.IsNullOrWhiteSpace(origenNumber))
            {
                items = items.Where(c => c.OrigenNumber.Name.ToLower().Contains(origenNumber.ToLower()));
            }

            return await items
                .Select(target)
                .Take(30)
                .ToListAsync();
        }

        /// <summary>
        /// Returns up to take non-deleted items in name order; a blank search gives the first take
        /// items by name.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetNameCatalogAsync<TResult>(string search, int take, Expression<Func<Item, TResult>> target)
        {
            IQueryable<Item> items = _context.Items.Where(i => !i.IsDeleted);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The term is trimmed and then matched against Name, against EnglishName when one
                // is set, or against the item number as text. For example, "12" matches item
                // numbers 12, 312 and 1205. Case handling is left to the collation.
                string term = search.Trim();
                items = items.Where(i => i.Name.Contains(term) || (i.EnglishName != null && i.EnglishName.Contains(term)) || i.ItemNumber.ToString().Contains(term));
            }

            // Take is applied to the name-ordered items before the projection, so the cap counts
            // items and not projected rows.
            return await items.OrderBy(i => i.Name).Take(take).Select(target).ToListAsync();
        }

        /// <summary>
        /// Returns at most 10 non-deleted items in name order, for a sales lookup by name or
        /// barcode.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetSalesItems<TResult>(string itemNameOrBarcode, Expression<Func<Item, TResult>> target)
        {
            IQueryable<Item> items = _context.Items.Include(i => i.ItemMeasureUnits)
                                      .ThenInclude(im => im.MeasureUnit)
                                      .Where(i => !i.IsDeleted)
                                      .OrderBy(i => i.Name);

            if (!string.IsNullOrWhiteSpace(itemNameOrBarcode))
            {
                // The name matches by case-insensitive containment. A barcode matches only when it
                // equals a BarcodesV2 value after both sides are lowered and trimmed, so " abc1 "
                // finds a stored "ABC1". The unit's Barcode column is not checked here.
                items = items.Where
                    (i => i.Name.ToLower()
                    .Contains(itemNameOrBarcode.ToLower())
                    || i.ItemMeasureUnits
                        .Any(im => im.BarcodesV2.Any(b => b.Value.ToLower().Trim() == itemNameOrBarcode.ToLower().Trim())));
            }

            return await items.Select(target).Take(10).ToListAsync();
        }

        /// <summary>
        /// One row per item sold or returned in the range (whole days, both ends included): sales
        /// and returns on the single-piece unit and on the first box unit, with the stock on hand.
        /// A missing box unit gives 0 for the box figures.
        /// </summary>
        public async Task<IEnumerable<MovementOutputModel>> SearchPrepareOrderAsync(MovementFilterModel model)
        {
            // Both ends are cut to midnight and compared with the day part of each movement, so a
            // DateTo of 14:30 still includes movements made late that evening.
            var from = model.DateFrom.Date;
            var to = model.DateTo.Date;
            // This query is never run on its own. EF Core composes it as a subquery into the item
            // filter and into each of the four sums below.
            var movements = _context.ItemMovements
                .Where(m => (m.ItemMovementType == ItemMovementType.SaleBill || m.ItemMovementType == ItemMovementType.RecoveredSale)
                            && m.Date.Date >= from && m.Date.Date <= to);

            // An item qualifies when at least one in-range sale or recovered sale touched any of
            // its measure units.
            return await _context.Items.AsNoTracking()
                .Where(i => movements.Any(m => m.ItemMeasureUnit.ItemId == i.Id))
                .OrderBy(i => i.Name)
                .Select(i => new MovementOutputModel
                {
                    ItemName = i.Name,
                    IsSizing = i.IsSizing,
                    MeasureUnits = i.ItemMeasureUnits.Select(iu => new Core.Models.ItemComponent.ItemMeasureUnit.ItemMeasureUnitModel
                    {
                        Quantity = iu.Quantity
                    }).ToList(),
                    SalesSizingPiece = movements.Where(m => m.ItemMeasureUnit.ItemId == i.Id && m.ItemMeasureUnit.Quantity == 1
                                                            && m.ItemMovementType == ItemMovementType.SaleBill).Sum(m => (decimal?)m.Quantity) ?? 0,
                    SalesSizingBox = movements.Where(m => m.ItemMeasureUnit.ItemId == i.Id && m.ItemMeasureUnit.Quantity > 1
                                                          && m.ItemMovementType == ItemMovementType.SaleBill).Sum(m => (decimal?)m.Quantity) ?? 0,
                    RecoverySizingPiece = movements.Where(m => m.ItemMeasureUnit.ItemId == i.Id && m.ItemMeasureUnit.Quantity == 1
                                                               && m.ItemMovementType == ItemMovementType.RecoveredSale).Sum(m => (decimal?)m.Quantity) ?? 0,
                    RecoverySizingBox = movements.Where(m => m.ItemMeasureUnit.ItemId == i.Id && m.ItemMeasureUnit.Quantity > 1
                                                             && m.ItemMovementType == ItemMovementType.RecoveredSale).Sum(m => (decimal?)m.Quantity) ?? 0,
                    AvailableQuantity = i.InventoryDetails.Sum(d => (decimal?)d.AvailableQuantity) ?? 0
                })
                .ToListAsync();
        }

    }
}
