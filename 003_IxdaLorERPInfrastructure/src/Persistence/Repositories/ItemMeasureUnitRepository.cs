/*
 * Reads and projects the rows linking items to measure units through the EF Core context shared
 * with the base repository. Queries either return tracked entities with related data included or
 * project straight into lightweight models, so that filtering and pricing expressions run in the
 * database. Throughout the pricing and box-size queries, a row with Quantity 1 acts as the
 * single-piece unit and a row with Quantity above 1 as the box unit. Callers get null, 0 or an
 * empty list when nothing matches rather than an exception.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Infrastructure.Persistence;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class ItemMeasureUnitRepository : Repository<ItemMeasureUnit>, IItemMeasureUnitRepository
    {
        /// <summary>
        /// The same context instance is passed to the base class; this typed copy lets the queries
        /// reach specific DbSets such as Items and ItemMeasureUnits.
        /// </summary>
        private readonly ERPDbContext _context;
        public ItemMeasureUnitRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Without includeRelated the base lookup is used; otherwise BarcodesV2 is eagerly loaded,
        /// and an unknown id yields null.
        /// </summary>
        public override async Task<ItemMeasureUnit?> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
                return await base.FindAsync(id, includeRelated);

            return await _context.ItemMeasureUnits.Include(ItemMeasureUnit => ItemMeasureUnit.BarcodesV2)
                                                    .Where(g => g.Id == id)
                                                    .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Both sides are lowercased and trimmed before comparing, so " ABC " matches a stored
        /// "abc"; the search spans barcodes of every item, not one item.
        /// </summary>
        public async Task<bool> IsExistAsync(string barcode) =>
            await _context.ItemMeasureUnits.AnyAsync(i => i.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim()));

        /// <summary>
        /// Key is the measure unit id, not the link row id, paired with the unit name and sorted
        /// alphabetically by name.
        /// </summary>
        public async Task<IEnumerable<Core.Shared.KeyValuePair>> GetItemMeasureUnit(Guid itemId) =>
            await _context.ItemMeasureUnits.Include(u => u.MeasureUnit)
                                                       .Where(i => i.ItemId == itemId)
                                                       .OrderBy(i => i.MeasureUnit.Name)
                                                       .Select(u => new Core.Shared.KeyValuePair
                                                       {
                                                           Key = u.MeasureUnitId,
                                                           Value = u.MeasureUnit.Name
                                                       })
                                                       .ToListAsync();
        public async Task<IEnumerable<ItemMeasureUnit>> GetItemMeasureUnitsByItemId(Guid itemId) =>
            await _context.ItemMeasureUnits
                                    .Include(i => i.MeasureUnit)
                                    .Where(i => i.ItemId == itemId)
                                    .ToListAsync();

        /// <summary>
        /// Returns null when the item has no link for that measure unit; the owning Item is loaded
        /// along with the row.
        /// </summary>
        public async Task<ItemMeasureUnit?> GetItemMeasureUnitByMeasureUnitIdItemId(Guid measureUnitId, Guid itemId) =>
            await _context.ItemMeasureUnits.Include(C => C.Item)
                                                     .Where(i => i.ItemId == itemId && i.MeasureUnitId == measureUnitId)
                                                     .FirstOrDefaultAsync();

        /// <summary>
        /// Returns null for an unknown item id; a missing piece or box row leaves the matching
        /// price fields at their default value.
        /// </summary>
        public async Task<PricesItemMeasuerUnits?> GetPricesMeasureUnitsByItemId(Guid itemId)
        {
            return await _context.Items.Where(m => m.Id == itemId)
                .Select(i => new PricesItemMeasuerUnits
                {
                    PiceSalePrice = i.ItemMeasureUnits.Where(m => m.Quantity == 1).Select(m => m.Price).FirstOrDefault(),
                    BoxSalePrice = i.ItemMeasureUnits.Where(m => m.Quantity > 1).Select(m => m.Price).FirstOrDefault(),
                    SecondBoxSalePrice = i.ItemMeasureUnits.Where(m => m.Quantity > 1).Select(m => m.SecondPrice).FirstOrDefault(),
                    SecondPiceSalePrice = i.ItemMeasureUnits.Where(m => m.Quantity == 1).Select(m => m.SecondPrice).FirstOrDefault(),
                    ThirdBoxSalePrice = i.ItemMeasureUnits.Where(m => m.Quantity > 1).Select(m => m.ThirdPrice).FirstOrDefault(),
                    ThirdPiceSalePrice = i.ItemMeasureUnits.Where(m => m.Quantity == 1).Select(m => m.ThirdPrice).FirstOrDefault(),
                    QuantityOfPice = i.ItemMeasureUnits.Where(m => m.Quantity > 1).Select(m => m.Quantity).FirstOrDefault(),
                    LockerId = i.LockerId,
                    AvailableQuantity = i.InventoryDetails.Sum(c => c.AvailableQuantity),
                    LastPurchaseBoxPrice = i.ItemMeasureUnits.Where(m => m.Quantity > 1).FirstOrDefault() == null ? i.ItemMeasureUnits.Where(m => m.Quantity == 1).Select(m => m.LastPurchasePrice).FirstOrDefault()
                                           * i.ItemMeasureUnits.Where(m => m.Quantity > 1).Select(m => m.Quantity).FirstOrDefault() : i.ItemMeasureUnits.Where(m => m.Quantity > 1).Select(m => m.LastPurchasePrice).FirstOrDefault(),
                    LastPurchasePicePrice = i.ItemMeasureUnits.Where(m => m.Quantity == 1).Select(m => m.LastPurchasePrice).FirstOrDefault()

                })
                .FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<MeasureUnitModel>> GetItemMeasureUnitByItemIdAsync(Guid itemId)
        {
            // AsNoTracking fits here because only projected models leave the query; Barcode holds
            // the value flagged IsDefault, or null when none is flagged, while Barcodes lists
            // every value.
            return await _context.ItemMeasureUnits.AsNoTracking().Where(i => i.ItemId == itemId).Select(itemUnit => new MeasureUnitModel
            {
                MeasureUnit = new Core.Shared.KeyValuePair
                {
                    Key = itemUnit.MeasureUnit.Id,
                    Value = itemUnit.MeasureUnit.Name
                },
                Barcode = itemUnit.BarcodesV2.Where(c=>c.IsDefault == true).Select(c=>c.Value).FirstOrDefault(),
                Barcodes = itemUnit.BarcodesV2.Select(c => c.Value).ToList(),
                Id = itemUnit.Id,
                SalsePrice = itemUnit.Price,
                LastPurchasePrice = itemUnit.LastPurchasePrice,
                QuantityOfBox = itemUnit.Quantity,
                SecondPrice = itemUnit.SecondPrice,
                ThirdPrice = itemUnit.ThirdPrice
            }).ToListAsync();
        }

        /// <summary>
        /// Each nested barcode model takes its Id from the barcode's Refrence, alongside its
        /// default flag and value.
        /// </summary>
        public async Task<IEnumerable<ItemMeasureUnitBarcodsModel>> GetBarcodsByItemIdAsync(Guid itemId)
        {
            return await _context.ItemMeasureUnits.Where(i => i.ItemId == itemId).Select(itemUnit => new ItemMeasureUnitBarcodsModel
            {
                Id = itemUnit.Id,
                Name = itemUnit.MeasureUnit.Name,
                Quantity = itemUnit.Quantity,
                Price = itemUnit.Price,
                MeasureUnitBarcods = itemUnit.BarcodesV2.Select(c => new MeasureUnitBarcodModel
                {
                    Id = c.Refrence,
                    IsDefault = c.IsDefault,
                    Value = c.Value
                }).ToList()
            }).ToListAsync();
        }
        /// <summary>
        /// FirstOrDefault on an int yields 0 when the item has no row with Quantity above 1; a box
        /// of 12 pieces returns 12.
        /// </summary>
        public async Task<int> GetBoxSizeQuantityAsync(Guid itemId)
        {
            return await _context.ItemMeasureUnits.Where(i=>i.ItemId == itemId && i.Quantity > 1).Select(i => i.Quantity).FirstOrDefaultAsync();
        }
    }
}
