/*
 * Read-only queries over the rows that link items to item groups, each going straight to the
 * ItemGroupItems set on the shared context and sharing no other state. Some look up a single
 * item's link or group id. One lists a group's members as id and name pairs. Two build sales
 * listings of a group's items that hold usable stock in one inventory, each with its measure
 * units, default barcodes and a summed available quantity.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ItemGroupItems;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.IItemGroupItems
{
    public class ItemGroupItemReposirory : Repository<ItemGroupItem>, IItemGroupItemReposirory
    {
        /// <summary>
        /// Kept alongside the base class so the queries below can reach the ItemGroupItems set
        /// directly.
        /// </summary>
        private readonly ERPDbContext _context;
        public ItemGroupItemReposirory(ERPDbContext context) : base(context) => _context = context;

        /// <summary>
        /// Returns the first link row for the item, with its Item loaded, or null when the item is
        /// in no group; with no ordering, which row comes back is not fixed if the item sits in
        /// several groups.
        /// </summary>
        public async Task<ItemGroupItem> GetItemGroupItemByItemId(Guid itemId) =>

            await _context.ItemGroupItems
             .Include(u => u.Item)
             .Where(i => i.ItemId == itemId).FirstOrDefaultAsync();

        /// <summary>
        /// Projects each link to the item's id and name, giving an empty list when the group has no
        /// members.
        /// </summary>
        public async Task<List<KeyValuePair>> GetItemsByItemGroupId(Guid itemGroupId) => await _context.ItemGroupItems
            .Include(u => u.Item)
            .Where(i => i.ItemGroupId == itemGroupId)
            .Select(i => new KeyValuePair() { Key = i.Item.Id, Value = i.Item.Name }).ToListAsync();

        /// <summary>
        /// Returns Guid.Empty, the default for Guid, when the item has no link; otherwise the group
        /// of the first matching row, in no set order.
        /// </summary>
        public async Task<Guid> GetItemGroupIdAsync(Guid itemId) =>
            await _context.ItemGroupItems
            .Where(ig => ig.ItemId == itemId)
            .Select(ig => ig.ItemGroupId)
            .FirstOrDefaultAsync();

        /// <summary>
        /// Lists the group's other items, leaving out itemId, that have at least one detail row in
        /// this inventory that is Available, has quantity above zero, and either has no expiry date
        /// or expires after today's date. The same test picks the rows summed into
        /// AvailableQuantity: rows of 5 with no expiry and 3 expiring today give 5, because today
        /// is not after today. Barcode is the default barcode value, or null if none. Results are
        /// sorted with the largest stock first.
        /// </summary>
        public async Task<List<GroupItemSalesModel>> GetOtherItemsInGroupAsync(Guid groupId,Guid inventoryId,Guid itemId) =>
            await _context.ItemGroupItems
                .Where(ig => ig.ItemGroupId == groupId&&ig.ItemId!=itemId &&
                    ig.Item.InventoryDetails.Any(id =>
                            id.InventoryId == inventoryId &&
                            id.State == ItemState.Available &&
                            id.AvailableQuantity > 0 &&
                            (id.ItemExpiryDate != null ? id.ItemExpiryDate.Value.Date > DateTime.Now.Date : true)))
            .Select(ig => new GroupItemSalesModel
            {
                Item = new()
                {
                    Key = ig.ItemId,
                    Value = ig.Item.Name
                },
                IsAlertInSale = ig.Item.AlertInSales,
                MeasureUnites = ig.Item.ItemMeasureUnits.Select(itemUnit => new ItemUnitsModel
                {
                    Id = itemUnit.MeasureUnit.Id,
                    Name = itemUnit.MeasureUnit.Name,
                    Barcode =itemUnit.BarcodesV2.Where(c=>c.IsDefault).Select(c=>c.Value).FirstOrDefault(),
                    Price=itemUnit.Price,
                    PiceQuantity=itemUnit.Quantity
                }).ToList(),
                AvailableQuantity = ig.Item.InventoryDetails.Where(id =>
                            id.InventoryId == inventoryId &&
                            id.State == ItemState.Available &&
                            id.AvailableQuantity > 0 &&
                            (id.ItemExpiryDate != null ? id.ItemExpiryDate.Value.Date > DateTime.Now.Date : true))
                            .Sum(id =>
                            id.AvailableQuantity)
            }).OrderByDescending(gi=>gi.AvailableQuantity).ToListAsync();

        /// <summary>
        /// Same filter, projection and ordering as the query above, but without excluding any item;
        /// the two stock tests must be changed together.
        /// </summary>
        public async Task<List<GroupItemSalesModel>> GetAllItemsInGroupAsync(Guid groupId,Guid inventoryId) =>
             await _context.ItemGroupItems
                .Where(ig => ig.ItemGroupId == groupId &&
                    ig.Item.InventoryDetails.Any(id =>
                            id.InventoryId == inventoryId &&
                            id.State == ItemState.Available &&
                            id.AvailableQuantity > 0 &&
                            (id.ItemExpiryDate != null ? id.ItemExpiryDate.Value.Date > DateTime.Now.Date : true)))
            .Select(ig => new GroupItemSalesModel
            {
                Item = new()
                {
                    Key = ig.ItemId,
                    Value = ig.Item.Name
                },
                IsAlertInSale = ig.Item.AlertInSales,
                MeasureUnites = ig.Item.ItemMeasureUnits.Select(itemUnit => new ItemUnitsModel
                {
                    Id = itemUnit.MeasureUnit.Id,
                    Name = itemUnit.MeasureUnit.Name,
                    Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                    Price = itemUnit.Price,
                    PiceQuantity = itemUnit.Quantity
                }).ToList(),
                AvailableQuantity = ig.Item.InventoryDetails.Where(id =>
                            id.InventoryId == inventoryId &&
                            id.State == ItemState.Available &&
                            id.AvailableQuantity > 0 &&
                            (id.ItemExpiryDate != null ? id.ItemExpiryDate.Value.Date > DateTime.Now.Date : true))
                            .Sum(id =>
                            id.AvailableQuantity)
            }).OrderByDescending(gi => gi.AvailableQuantity).ToListAsync();

        /// <summary>
        /// Matches the given id against ItemId, so this tells whether that item belongs to any
        /// group, not whether a link row with that key exists.
        /// </summary>
        public Task<bool> IsExistAsync(Guid id) => _context.ItemGroupItems.AnyAsync(i => i.ItemId == id);
    }
}
