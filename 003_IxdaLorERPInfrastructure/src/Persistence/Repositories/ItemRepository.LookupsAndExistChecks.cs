/*
 * Runs read-only EF Core queries over items through the shared _context: lookups by barcode, id,
 * product id or name, and yes/no existence checks on names, barcodes and item numbers. The
 * barcode, id and product-id lookups all project an item into MeasureUnitWQuntityModelCostom, with
 * one entry per measure unit carrying its prices and default barcode. The generic lookups take a
 * caller-supplied projection expression, so only the selected columns are queried. Deleted items
 * are filtered out of most lookups, but not out of the existence checks or the
 * barcode-or-id-or-name lookup.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;
using ItemModels = IxdaLor.ERP.Core.Models.ItemComponent.Item;
using ItemMeasureUnitModels = IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class ItemRepository : Repository<Item>, IItemRepository
    {
        /// <summary>
        /// Picks exact or partial barcode matching by whether the text parses as a positive int.
        /// For example, "12345" gives 12345 and an exact match, while "abc", "0000", "-5" and
        /// "99999999999" (outside int range) all give 0 or less and fall through to the partial
        /// match. Both paths return at most 25 items.
        /// </summary>
        public async Task<IEnumerable<ItemModels.MeasureUnitWQuntityModelCostom>> GetItemsByBarCodeAsync(string barcode, Guid inventoryId)
        {
            // On a failed parse ss is set to 0, so the branch below depends only on the parsed
            // value.
            int.TryParse(barcode, out int ss);
            if (ss > 0)
            {
                // Exact match after trimming and lower-casing both sides, capped at 25 items. Each
                // measure unit reports its default barcode, or null if it has none.
                return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) && !i.IsDeleted && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId) : true)).Select(item => new ItemModels.MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair { Key = item.Id, Value = item.Name },
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing = item.IsSizing,
                    ItemColor = item.ItemColor,
                    ItemSize = item.ItemSize,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnitModels.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new MeasureUnitModel()
                        {
                            MeasureUnit = new KeyValuePair { Key = itemUnit.MeasureUnit.Id, Value = itemUnit.MeasureUnit.Name },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                            SalsePrice = itemUnit.Price,
                            SecondPrice = itemUnit.SecondPrice,
                            ThirdPrice = itemUnit.ThirdPrice,
                            QuantityOfBox = itemUnit.Quantity
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    }).ToList(),
                }).Take(25).ToListAsync();
            }

            // Partial match: any barcode that contains the trimmed, lower-cased input, so "12"
            // matches "A12B" and "0012". An empty inventoryId skips the inventory filter. Here the
            // inner MeasureUnitModel sets no SecondPrice or ThirdPrice, so those are filled only
            // on the outer unit model.
            return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim().Contains(barcode.ToLower().Trim()))) && !i.IsDeleted && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId) : true)).Select(item => new ItemModels.MeasureUnitWQuntityModelCostom
            {
                Item = new KeyValuePair { Key = item.Id, Value = item.Name },
                AlertInPurchase = item.AlertInPurchase,
                ItemColor = item.ItemColor,
                ItemSize = item.ItemSize,
                IsSizing = item.IsSizing,
                ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnitModels.ItemMeasureUnitCostom
                {
                    MeasureUnit = new MeasureUnitModel()
                    {
                        MeasureUnit = new KeyValuePair { Key = itemUnit.MeasureUnit.Id, Value = itemUnit.MeasureUnit.Name },
                        Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).SingleOrDefault(),
                        SalsePrice = itemUnit.Price,
                        QuantityOfBox = itemUnit.Quantity
                    },
                    Quantity = itemUnit.Quantity,
                    Price = itemUnit.Price,
                    LastPurchasePrice = itemUnit.LastPurchasePrice,
                    SecondPrice = itemUnit.SecondPrice,
                    ThirdPrice = itemUnit.ThirdPrice,
                }).ToList(),
            }).Take(25).ToListAsync();
        }

        /// <summary>
        /// Always matches by substring, whatever the barcode looks like, so it behaves like the
        /// fallback branch of GetItemsByBarCodeAsync with change tracking turned off.
        /// </summary>
        public async Task<IEnumerable<ItemModels.MeasureUnitWQuntityModelCostom>> GetProductByBarCodeAsync(string barcode, Guid inventoryId)
        {
            // When inventoryId is Guid.Empty, the conditional yields true and items from every
            // inventory qualify; otherwise an item needs an inventory-detail row for that
            // inventory.
            return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim().Contains(barcode.ToLower().Trim()))) && !i.IsDeleted && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId) : true)).AsNoTracking().Select(item => new ItemModels.MeasureUnitWQuntityModelCostom
            {
                Item = new KeyValuePair { Key = item.Id, Value = item.Name },
                AlertInPurchase = item.AlertInPurchase,
                ItemColor = item.ItemColor,
                ItemSize = item.ItemSize,
                IsSizing = item.IsSizing,
                ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnitModels.ItemMeasureUnitCostom
                {
                    MeasureUnit = new MeasureUnitModel()
                    {
                        MeasureUnit = new KeyValuePair { Key = itemUnit.MeasureUnit.Id, Value = itemUnit.MeasureUnit.Name },
                        Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).SingleOrDefault(),
                        SalsePrice = itemUnit.Price,
                        QuantityOfBox = itemUnit.Quantity
                    },
                    Quantity = itemUnit.Quantity,
                    Price = itemUnit.Price,
                    LastPurchasePrice = itemUnit.LastPurchasePrice,
                    SecondPrice = itemUnit.SecondPrice,
                    ThirdPrice = itemUnit.ThirdPrice,
                }).ToList(),
            }).Take(25).ToListAsync();
        }
        /// <summary>
        /// Returns a list rather than a single item; it is empty when the id is unknown or the item
        /// is deleted. No Take cap is applied.
        /// </summary>
        public async Task<IEnumerable<ItemModels.MeasureUnitWQuntityModelCostom>> GetItemByIdAsync(Guid itemId)
        {
            return await _context.Items
                .Where(i => !i.IsDeleted && i.Id == itemId)
                .Select(item => new ItemModels.MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair { Key = item.Id, Value = item.Name },
                    ItemColor = item.ItemColor,
                    ItemSize = item.ItemSize,
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing = item.IsSizing,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnitModels.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new MeasureUnitModel()
                        {
                            MeasureUnit = new KeyValuePair { Key = itemUnit.MeasureUnit.Id, Value = itemUnit.MeasureUnit.Name },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                            SalsePrice = itemUnit.Price,
                            QuantityOfBox = itemUnit.Quantity
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    }).ToList(),
                }).ToListAsync();
        }

        /// <summary>
        /// Compares the argument to ProductId, so one product can yield several items, all returned
        /// with no cap.
        /// </summary>
        public async Task<IEnumerable<ItemModels.MeasureUnitWQuntityModelCostom>> GetItemByProductIdAsync(Guid itemId)
        {
            return await _context.Items
                .Where(i => !i.IsDeleted && i.ProductId == itemId)
                .Select(item => new ItemModels.MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair { Key = item.Id, Value = item.Name },
                    ItemColor = item.ItemColor,
                    ItemSize = item.ItemSize,
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing = item.IsSizing,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnitModels.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new MeasureUnitModel()
                        {
                            MeasureUnit = new KeyValuePair { Key = itemUnit.MeasureUnit.Id, Value = itemUnit.MeasureUnit.Name },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                            SalsePrice = itemUnit.Price,
                            QuantityOfBox = itemUnit.Quantity
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    }).ToList(),
                }).ToListAsync();
        }
        /// <summary>
        /// Lookup by id first, then by barcode or name. Deleted items are not excluded on either
        /// path. When nothing matches, the result is default(TResult), for example null for a class
        /// projection.
        /// </summary>
        public async Task<TResult> GetItemByBarCodeOrItemOrIdNameAsync<TResult>(Guid id, string barcode, string name, Expression<Func<Item, TResult>> target)
        {
            // Any non-empty id wins, and barcode and name are then ignored entirely.
            if (id != default)
            {
                return await _context.Items.Where(i => i.Id == id)
                .Select(target)
                .FirstOrDefaultAsync();
            }
            // Either condition is enough: a barcode matched case-insensitively after trimming, or
            // a trimmed name equal under the database's own comparison. With no ordering, which of
            // several matches comes first is not fixed.
            return await _context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) || i.Name.Trim() == name.Trim())
                .Select(target)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns up to 30 non-deleted items sorted by name. A null, empty or blank name skips the
        /// filter, giving the first 30 alphabetically.
        /// </summary>
        public async Task<IEnumerable<TResult>> GetItemsByNameAsync<TResult>(string name, Expression<Func<Item, TResult>> target)
        {
            IQueryable<Item> query = _context.Items.AsNoTracking().Where(i => !i.IsDeleted).OrderBy(i => i.Name);

            if (!string.IsNullOrWhiteSpace(name))
            {
                // Case-insensitive substring match on trimmed text, so " pen" matches "Blue Pen".
                query = query.Where(i => i.Name.Trim().ToLower().Contains(name.Trim().ToLower()));
            }
            // Ordering is applied before Take, so the cap keeps the alphabetically first matches.
            return await query.Select(target).Take(30).ToListAsync();
        }
        /// <summary>
        /// Exact name equality with no trimming or lower-casing. Since every match has the same
        /// name, the OrderBy does not decide which one is returned.
        /// </summary>
        public async Task<TResult> GetItemBySameNameAsync<TResult>(string name, Expression<Func<Item, TResult>> target)
        {
            return await _context.Items.Where(i => !i.IsDeleted && i.Name == name).OrderBy(i => i.Name).Select(target).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Case-insensitive but untrimmed, and deleted items count, so a deleted "Pen" still makes
        /// "pen" exist.
        /// </summary>
        public async Task<bool> IsExistAsync(string name)
        {
            return await _context.Items.AnyAsync(i => i.Name.ToLower() == name.ToLower());
        }
        /// <summary>
        /// Searches the barcodes of every measure unit of every item, comparing trimmed and
        /// lower-cased text, so " ABC " matches "abc".
        /// </summary>
        public async Task<bool> IsBarcodeExistAsync(string barcode)
        {
            return await _context.ItemMeasureUnits.Where(i => i.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())).AnyAsync();
        }

        /// <summary>
        /// True if any item, deleted or not, already uses this item number.
        /// </summary>
        public async Task<bool> IsExistAsync(int ItemNumber)
        { return await _context.Items.AnyAsync(i => i.ItemNumber == ItemNumber); }
        /// <summary>
        /// Excludes the item with this id, so an item being renamed does not clash with itself.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, string name)
        {
            return await _context.Items.AnyAsync(u => u.Name.ToLower() == name.ToLower() && u.Id != id); // Case-insensitive check
        }

        /// <summary>
        /// The excluded id is compared with the measure unit's Id, not the item's, so only that one
        /// unit's barcodes are skipped.
        /// </summary>
        public async Task<bool> IsBarcodeExistAsync(Guid id, string barcode)
        {
            return await _context.ItemMeasureUnits.Where(i => i.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim()) && i.Id != id)
                .AnyAsync();

        }

        /// <summary>
        /// Deleted items still count as existing.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id)
        {
            return await _context.Items.AnyAsync(u => u.Id == id);
        }
        /// <summary>
        /// Item-number counterpart of the rename check: other items with this number count, the
        /// item with this id does not.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, int Itemnumber)
        { return await _context.Items.AnyAsync(u => u.ItemNumber == Itemnumber && u.Id != id); }
    }
}
