/*
 * Lists stock held in inventories. It starts from inventory detail rows that have a positive
 * available quantity and belong to an existing inventory, narrows them with the optional filter
 * fields (all combined with AND), and then shapes the output according to DisplayType.
 * DetailedInventory returns one row per detail, projected inside the database query.
 * IncludeReturned and every other display type load the matching rows and group them in memory by
 * item, inventory and purchase price, summing the quantities; IncludeReturned also splits groups
 * by expiry date. The branch for a chosen inventory repeats the same three shapes as the branch
 * that spans all inventories, and each result ends up sorted by item name.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Enums;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System.Linq;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<Core.Entities.InventoryDetails.InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Builds the query in stages. Every filter is reassigned onto result, so the filters stack
        /// as AND conditions, and nothing reaches the database until one of the ToListAsync calls
        /// runs.
        /// </summary>
        public async Task<IEnumerable<OutputModel>> GetInventoryByFilter(FilterModel model)
        {
            // The Any against Inventories drops detail rows whose InventoryId has no matching
            // inventory row. AsQueryable keeps the variable typed as IQueryable rather than an
            // ordered query, so the later Where calls can be assigned back to it. This initial
            // name ordering is superseded by the OrderBy applied at the end of each branch.
            var result = _context.InventoryDetails.AsNoTracking().Where(i => i.AvailableQuantity > 0).Where(i => _context.Inventories.Any(inv => inv.Id == i.InventoryId)).OrderBy(i => i.Item.Name).AsQueryable();
            // A null AccountId means no account filter.
            if (model.AccountId != null)
            {
                // Keeps only rows linked through a purchase invoice detail to an invoice whose
                // TargetAccountId matches. When this filter is set, rows with no invoice link are
                // excluded.
                result = result.Where(ul => ul.PurchaseInvoicedetail != null && ul.PurchaseInvoicedetail.PurchaseInvoice != null && ul.PurchaseInvoicedetail.PurchaseInvoice.TargetAccountId == model.AccountId);
            }
            // Both date bounds are optional and inclusive. Each one is compared against midnight
            // of the given day, because .Date strips the time.
            if(model.StartDate != null)
            {
                // For example, a StartDate of 10 March at 15:00 keeps expiry dates from 10 March
                // at 00:00 onward.
                result = result.Where(ul => ul.ItemExpiryDate >= model.StartDate.Value.Date);
            }
            if(model.EndDate != null)
            {
                // An EndDate of 20 March at 09:00 keeps expiry dates up to 20 March at 00:00.
                result = result.Where(ul => ul.ItemExpiryDate <= model.EndDate.Value.Date);
            }         
            // Guid.Empty means no inventory was chosen, and it is checked again below to select
            // the output branch.
            if (model.SearchInventoryId != Guid.Empty)
            {
                result = result.Where(i => i.Inventory.Id == model.SearchInventoryId);
            }

            // At most one product filter applies, picked by SelectedProductSearch. If the text for
            // the selected mode is null or empty, no product filter is added. Names must match in
            // full ignoring case, so "milk" matches "Milk" but not "Milk 1L".
            if (model.SelectedProductSearch == ProductSearch.ByItemName && !string.IsNullOrEmpty(model.SearchItem))
            {
                result = result.Where(i => i.Item.Name.ToLower() == model.SearchItem.ToLower());
            }
            else if (model.SelectedProductSearch == ProductSearch.ByBarcode && !string.IsNullOrEmpty(model.ItemBarcode))
            {
                // The barcode may belong to any measure unit of the item and need not be that
                // unit's default barcode; the comparison ignores case.
                result = result.Where(i =>
                i.Item.ItemMeasureUnits.Any(m => m.BarcodesV2.Any(b => b.Value.ToLower() == model.ItemBarcode.ToLower()))
                );
            }

            // Reached with all filters applied. This outer check only decides which of the two
            // identical sets of output shapes runs.
            if (model.SearchInventoryId != Guid.Empty)
            {
                // With Select projecting into OutputModel, EF Core builds the navigation values
                // from the projection itself, so the Include chain does not decide what is loaded
                // here.
                if(model.DisplayType == InventoryDisplayType.DetailedInventory)
                {
                    // Each detail row keeps its own Id. PurchaseInvoiceNumber falls back to 0 and
                    // PurchaseInvoiceDetailId to Guid.Empty when the row has no invoice link. Each
                    // measure unit's Barcode is the value of a default barcode, or null if the
                    // unit has none.
                    return await result
                        .Include(i =>
                        i.Item).ThenInclude(item => item.ItemMeasureUnits)
                            .ThenInclude(itemUnit => itemUnit.BarcodesV2)
                        .Select(
                            i => new OutputModel
                            {
                                Id = i.Id,
                                Item = new Core.Shared.KeyValuePair
                                {
                                    Key = i.Item.Id,
                                    Value = i.Item.Name
                                },
                                InventoryName = i.Inventory.Name,
                                ItemExpiryDate = i.ItemExpiryDate,
                                Quantity = i.AvailableQuantity.TrimDecimal(),
                                PurchasePrice = i.PurchasePrice,
                                PurchaseInvoiceNumber = i.PurchaseInvoicedetail != null && i.PurchaseInvoicedetail.PurchaseInvoice != null ? i.PurchaseInvoicedetail.PurchaseInvoice.Number : 0,
                                PurchaseInvoiceDetailId = i.PurchaseInvoicedetail != null ? i.PurchaseInvoicedetail.Id : Guid.Empty,
                                MeasureUnits = i.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                                {
                                    MeasureUnit = new Core.Shared.KeyValuePair
                                    {
                                        Key = unit.MeasureUnit.Id,
                                        Value = unit.MeasureUnit.Name
                                    },
                                    Quantity = unit.Quantity,
                                    Price = unit.Price,
                                    Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                                }).ToList()
                            }).OrderBy(i => i.Item.Value).ToListAsync();
                }
                // IncludeReturned merges rows that share item, inventory, expiry date and purchase
                // price. For example, two rows of the same item at price 4 with the same expiry
                // and quantities 3 and 2 become one row with quantity 5. Id and the invoice fields
                // stay at their defaults.
                if (model.DisplayType == InventoryDisplayType.IncludeReturned)
                {
                    // ToListAsync loads every matching row before grouping, so GroupBy, Sum and
                    // First run in memory. The Include chains are needed because that in-memory
                    // projection reads Inventory, MeasureUnit and BarcodesV2 from the loaded
                    // entities.
                    var groupedResult = (await
                    result
                        .Include(i => i.Inventory)
                        .Include(i => i.Item)
                            .ThenInclude(item => item.ItemMeasureUnits)
                                .ThenInclude(itemUnit => itemUnit.MeasureUnit)
                        .Include(i => i.Item)
                            .ThenInclude(item => item.ItemMeasureUnits)
                                .ThenInclude(itemUnit => itemUnit.BarcodesV2)
                        .ToListAsync())
                    .GroupBy(r => new { r.Item.Id, r.InventoryId, r.ItemExpiryDate, r.PurchasePrice})
                    .Select(group => new OutputModel
                    {
                    Item = new Core.Shared.KeyValuePair
                        {
                            Key = group.Key.Id,
                            Value = group.First().Item.Name
                        },
                        InventoryName = group.First().Inventory.Name,
                        ItemExpiryDate = group.Key.ItemExpiryDate,
                        Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                        PurchasePrice = group.Key.PurchasePrice,
                        MeasureUnits = group.First().Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                            {
                                MeasureUnit = new Core.Shared.KeyValuePair
                                {
                                    Key = unit.MeasureUnit.Id,
                                    Value = unit.MeasureUnit.Name
                                },
                                Quantity = unit.Quantity,
                                Price = unit.Price,
                                Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                            }).ToList()
                        })
                    .OrderBy(i => i.Item.Value)
                    .ToList();
                    // Rows in a group share an item id and an InventoryId, so the first row's item
                    // name and inventory name stand for the whole group.
                    return groupedResult;
                }
                else
                {
                    // Any display type other than the two named ones lands here. Expiry date is
                    // left out of the key, so batches with different expiry dates merge: 3 units
                    // expiring in March and 2 expiring in April, at the same price, give one row
                    // of 5, with ItemExpiryDate left at its default.
                    var groupedResult = (await
                    result
                        .Include(i => i.Inventory)
                        .Include(i => i.Item)
                            .ThenInclude(item => item.ItemMeasureUnits)
                                .ThenInclude(itemUnit => itemUnit.MeasureUnit)
                        .Include(i => i.Item)
                            .ThenInclude(item => item.ItemMeasureUnits)
                                .ThenInclude(itemUnit => itemUnit.BarcodesV2)
                        .ToListAsync())
                    .GroupBy(r => new { r.Item.Id, r.InventoryId, r.PurchasePrice })
                    .Select(group => new OutputModel
                    {
                        Item = new Core.Shared.KeyValuePair
                        {
                            Key = group.Key.Id,
                            Value = group.First().Item.Name
                        },
                        InventoryName = group.First().Inventory.Name,
                        Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                        PurchasePrice = group.Key.PurchasePrice,
                        MeasureUnits = group.First().Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                            {
                                MeasureUnit = new Core.Shared.KeyValuePair
                                {
                                    Key = unit.MeasureUnit.Id,
                                    Value = unit.MeasureUnit.Name
                                },
                                Quantity = unit.Quantity,
                                Price = unit.Price,
                                Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                            }).ToList()
                        })
                    .OrderBy(i => i.Item.Value)
                    .ToList();
                    return groupedResult;
                }

            }

            // Same per-row projection as for a chosen inventory, but with no inventory
            // restriction. Rows from different inventories appear side by side and are told apart
            // by InventoryName.
            if (model.DisplayType == InventoryDisplayType.DetailedInventory)
            {
                // The final OrderBy sorts by the projected item name, replacing the ordering set
                // when result was first built.
                return await result.Include(i =>
                            i.Item).ThenInclude(item => item.ItemMeasureUnits)
                                .ThenInclude(itemUnit => itemUnit.BarcodesV2)
                            .Select(
                                i => new OutputModel
                                {
                                    Id = i.Id,
                                    Item = new Core.Shared.KeyValuePair
                                    {
                                        Key = i.Item.Id,
                                        Value = i.Item.Name
                                    },
                                    InventoryName = i.Inventory.Name,
                                    ItemExpiryDate = i.ItemExpiryDate,
                                    Quantity = i.AvailableQuantity.TrimDecimal(),
                                    PurchasePrice = i.PurchasePrice,
                                    PurchaseInvoiceNumber = i.PurchaseInvoicedetail != null && i.PurchaseInvoicedetail.PurchaseInvoice != null ? i.PurchaseInvoicedetail.PurchaseInvoice.Number : 0,
                                    PurchaseInvoiceDetailId = i.PurchaseInvoicedetail != null ? i.PurchaseInvoicedetail.Id : Guid.Empty,
                                    MeasureUnits = i.Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                                    {
                                        MeasureUnit = new Core.Shared.KeyValuePair
                                        {
                                            Key = unit.MeasureUnit.Id,
                                            Value = unit.MeasureUnit.Name
                                        },
                                        Quantity = unit.Quantity,
                                        Price = unit.Price,
                                        Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                                    }).ToList()
                                }).OrderBy(i => i.Item.Value).ToListAsync();
            }
            // InventoryId stays in the grouping key even across all inventories. The same item,
            // price and expiry held in two inventories therefore yields two rows, each summed
            // separately.
            if (model.DisplayType == InventoryDisplayType.IncludeReturned)
            {
                // The whole filtered set is loaded into memory before grouping, so the cost grows
                // with the number of matching detail rows, not with the number of groups returned.
                var groupedResult = (await
            result
                .Include(i => i.Inventory)
                .Include(i => i.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                        .ThenInclude(itemUnit => itemUnit.MeasureUnit)
                .Include(i => i.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                        .ThenInclude(itemUnit => itemUnit.BarcodesV2)
                .ToListAsync())
                .GroupBy(r => new { r.Item.Id, r.InventoryId, r.ItemExpiryDate, r.PurchasePrice })
                .Select(group => new OutputModel
                {
                    Item = new Core.Shared.KeyValuePair
                    {
                        Key = group.Key.Id,
                        Value = group.First().Item.Name
                    },
                    InventoryName = group.First().Inventory.Name,
                    ItemExpiryDate = group.Key.ItemExpiryDate,
                    Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                    PurchasePrice = group.Key.PurchasePrice,
                    MeasureUnits = group.First().Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                    {
                        MeasureUnit = new Core.Shared.KeyValuePair
                        {
                            Key = unit.MeasureUnit.Id,
                            Value = unit.MeasureUnit.Name
                        },
                        Quantity = unit.Quantity,
                        Price = unit.Price,
                        Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                    }).ToList()
                })
                .OrderBy(i => i.Item.Value)
                .ToList();

                return groupedResult;
            }
            else
            {
                // The fallback grouping spans all inventories and ignores expiry date, so each
                // group is one item at one purchase price within one inventory.
                var groupedResult = (await
            result
                .Include(i => i.Inventory)
                .Include(i => i.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                        .ThenInclude(itemUnit => itemUnit.MeasureUnit)
                .Include(i => i.Item)
                    .ThenInclude(item => item.ItemMeasureUnits)
                        .ThenInclude(itemUnit => itemUnit.BarcodesV2)
                .ToListAsync())
                .GroupBy(r => new { r.Item.Id, r.InventoryId, r.PurchasePrice })
                .Select(group => new OutputModel
                {
                    Item = new Core.Shared.KeyValuePair
                    {
                        Key = group.Key.Id,
                        Value = group.First().Item.Name
                    },
                    InventoryName = group.First().Inventory.Name,
                    Quantity = group.Sum(g => g.AvailableQuantity).TrimDecimal(),
                    PurchasePrice = group.Key.PurchasePrice,
                    MeasureUnits = group.First().Item.ItemMeasureUnits.Select(unit => new ItemMeasureUnitModel
                    {
                        MeasureUnit = new Core.Shared.KeyValuePair
                        {
                            Key = unit.MeasureUnit.Id,
                            Value = unit.MeasureUnit.Name
                        },
                        Quantity = unit.Quantity,
                        Price = unit.Price,
                        Barcode = unit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault()
                    }).ToList()
                })
                .OrderBy(i => i.Item.Value)
                .ToList();

                // Group rows carry no detail Id or invoice link, so callers cannot trace a grouped
                // quantity back to its individual detail rows.
                return groupedResult;
            }
        }
    }
}
