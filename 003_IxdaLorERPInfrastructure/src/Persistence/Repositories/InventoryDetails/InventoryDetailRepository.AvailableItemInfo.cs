/*
 * Lists the non-deleted items whose OrigenNumber name matches a search term, ordered by item name,
 * as sales rows for one inventory. Each row carries the item's stock total, the purchase prices of
 * its batches and its measure units with their default barcodes and prices, read without change
 * tracking.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails;

public partial class InventoryDetailRepository(ApplicationDbContext context)
    : Repository<InventoryDetail>(context), IInventoryDetailRepository
{
    /// <summary>
    /// Matches by trimming and lower-casing both the search term and the OrigenNumber name, then
    /// checking that the name contains the term.
    /// </summary>
    public async Task<IEnumerable<SalesModel>> GetAllAvailableItemInfoAsync(string name, Guid inventoryId)
    {
        // AllAvailableQuantity adds only batches in this inventory with State 1, a positive
        // quantity and either no expiry date or one after today. For example, batches of 5 with no
        // expiry and 3 expiring today give 5. PiecePrices uses the same filters without the expiry
        // check. BoxSizeQuantity is the first unit quantity above 1, or 0 when there is none.
        return await _context.Items
            .AsNoTracking()
            .Where(i => !i.IsDeleted)
            .OrderBy(i => i.Name)
            .Include(i => i.ItemMeasureUnits)
            .ThenInclude(i => i.MeasureUnit)
            .Include(i => i.InventoryDetails)
            .Include(i => i.Category)
            .Where(i => i.OrigenNumber.Name.Trim().ToLower().Contains(name.Trim().ToLower()))
            .Select(i => new SalesModel
            {
                Item = new KeyValuePair { Key = i.Id, Value = i.Name },
                IsAlertInSale = i.AlertInSales,
                ThirdCategory = i.Category.Name,
                BoxSizeQuantity = i.ItemMeasureUnits
                                   .Where(mu => mu.Quantity > 1)
                                   .Select(mu => mu.Quantity)
                                   .FirstOrDefault(), 
                AllAvailableQuantity = i.InventoryDetails
                                   .Where(inv => inv.InventoryId == inventoryId &&
                                                 (int)inv.State == 1 &&
                                                 inv.AvailableQuantity > 0 &&
                                                 (inv.ItemExpiryDate == null || inv.ItemExpiryDate.Value.Date > DateTime.Now.Date))    
                                   .Sum(inv => inv.AvailableQuantity).TrimDecimal(),
                PiecePrices = i.InventoryDetails.Where(inv => inv.InventoryId == inventoryId && (int)inv.State == 1 && inv.AvailableQuantity > 0)
                                             .Select(inv => inv.PurchasePrice)
                                             .ToList(),
                MeasureUnites = i.ItemMeasureUnits.Select(itemUnit => new ItemUnitsModel
                {
                    Id = itemUnit.MeasureUnit.Id,
                    Name = itemUnit.MeasureUnit.Name,
                    Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                    Price = itemUnit.Price,
                    PiceQuantity = itemUnit.Quantity
                }).ToList()
            })
            .ToListAsync();
    }
}
