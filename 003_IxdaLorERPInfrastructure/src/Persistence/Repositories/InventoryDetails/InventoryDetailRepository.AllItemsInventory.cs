/*
 * Builds the list of items for sale from one inventory in a single read-only database query. Items
 * that are not deleted and whose trimmed, lowercased name contains the search text are sorted by
 * name and turned into sales rows. Each row holds the category name, the measure units with their
 * default barcode and price, the purchase prices of active lots with stock, and the total stock of
 * those lots that have not expired.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// inventoryId limits every quantity and price to lots in that inventory, and name is an
        /// optional search fragment.
        /// </summary>
        public async Task<IEnumerable<SalesModel>> GetAllItemsInventory(Guid inventoryId, string? name)
        {
            // A null or blank name becomes an empty string, which every name contains, so all
            // non-deleted items come back; lowercasing both sides makes the match ignore case.
            var searchText = (name ?? string.Empty).Trim().ToLower();
            // Box size is a unit quantity above 1 only when at least two units exceed 1, so unit
            // quantities 1 and 12 give a box size of 1. A lot that expires today counts in
            // PiecePrices but not in AllAvailableQuantity.
            var result = await _context.Items.AsNoTracking()
                .Where(i => !i.IsDeleted && i.Name.Trim().ToLower().Contains(searchText))
                .OrderBy(i => i.Name)
                .Include(i => i.ItemMeasureUnits)
                .ThenInclude(i => i.MeasureUnit)
                .Include(i => i.InventoryDetails)
                .Include(i => i.Category)
                .Select(i => new SalesModel()
                {
                    Item = new KeyValuePair() { Key = i.Id, Value = i.Name },
                    IsAlertInSale = i.AlertInSales,
                    ThirdCategory = i.Category.Name,
                    BoxSizeQuantity = i.ItemMeasureUnits.Where(mu => mu.Quantity > 1).Count() > 1 ?
                                      i.ItemMeasureUnits.Where(mu => mu.Quantity > 1)
                                      .Select(mu => mu.Quantity).FirstOrDefault() : 1,
                    AllAvailableQuantity = i.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == (int)State.Active
                                                                       && inv.AvailableQuantity > 0 && (inv.ItemExpiryDate == null ||
                                                                           inv.ItemExpiryDate.Value.Date > DateTime.Now.Date))
                                                             .Sum(inv => inv.AvailableQuantity).TrimDecimal(),
                    PiecePrices = i.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && inv.State == (int)State.Active && inv.AvailableQuantity > 0)
                                  .Select(inv => inv.PurchasePrice).ToList(),
                    MeasureUnites = i.ItemMeasureUnits.Select(itemUnit => new ItemUnitsModel()
                    {
                        Id = itemUnit.MeasureUnit.Id,
                        Name = itemUnit.MeasureUnit.Name,
                        Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                        Price = itemUnit.Price,
                        PiceQuantity = itemUnit.Quantity
                    }).ToList()
                })
                .ToListAsync();

            return result;
        }
    }
}
