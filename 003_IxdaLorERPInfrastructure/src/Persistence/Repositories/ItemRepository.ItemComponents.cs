/*
 * Looks up items through the EF Core context and shapes each one into a flat model with its id,
 * name, colour, size, flags and every measure unit with its prices, quantity and default barcode.
 * One method finds items by a scanned or typed code. If the code parses as a positive integer, it
 * matches a barcode exactly or matches the item number; otherwise it searches barcodes by
 * substring. That method can also keep only items with stock in one inventory. The other method
 * lists items by an optional name fragment and status, and each builds one LINQ query that the
 * database runs at ToListAsync.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Item;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemComponentModel;
using IxdaLor.ERP.Core.Models.MeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Linq;
using System.Security.Principal;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public partial class ItemRepository : Repository<Item>, IItemRepository
    {

        /// <summary>
        /// Returns the non-deleted items that match the code, or an empty list when none do. If
        /// inventoryId is left at Guid.Empty, stock is not checked. Otherwise an item needs at
        /// least one inventory-detail row for that inventory with AvailableQuantity above zero.
        /// </summary>
        public async Task<IEnumerable<Item.MeasureUnitWQuntityModelCostom>> GetItemMeasureUnitAndQuantity(string barcode, Task<List<Item.MeasureUnitWQuntityModelCostom>>? item= null, Guid inventoryId = default)
        {
            // TryParse leaves barcodeInt at 0 when the text is not an integer, which sends the
            // search to the substring branch.
            int barcodeInt = 0;
            // The default integer parsing accepts surrounding spaces, so " 123 " parses to 123.
            int.TryParse(barcode,out barcodeInt);
            // Only positive numbers take the exact path, so "0", "-5", "12a" and an empty string
            // fall to the substring search. For example, "007" parses to 7 and matches a barcode
            // equal to "007" or an item whose ItemNumber is 7.
            if (barcodeInt > 0)
            {
                // Both sides of the barcode comparison are lower-cased and trimmed, so " ABC "
                // equals "abc". The ItemNumber alternative lets a numeric code find an item even
                // when no barcode holds that text. Each unit's Barcode is the value of a barcode
                // flagged IsDefault, or null when the unit has none.
                return await _context.Items.Where(i =>
                    (i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) || i.ItemNumber == barcodeInt)
                    && !i.IsDeleted
                    && ((inventoryId != Guid.Empty) ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId && inv.AvailableQuantity > 0) : true))
                .Select(item => new Item.MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair
                    {
                        Key = item.Id,
                        Value = item.Name
                    },
                    ItemColor = item.ItemColor,
                    ItemSize = item.ItemSize,
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing = item.IsSizing,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnit.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new MeasureUnit.MeasureUnitModel
                        {
                            MeasureUnit = new KeyValuePair
                            {
                                Key = itemUnit.MeasureUnit.Id,
                                Value = itemUnit.MeasureUnit.Name
                            },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                            SalsePrice= itemUnit.Price,
                            QuantityOfBox = (int)itemUnit.Quantity
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                    }).ToList()
                })
                .ToListAsync();
            }
            else
            {
                // Any barcode that contains the trimmed, lower-cased code is a match, so "12a"
                // finds "X12A9". An empty code is contained in every barcode, so it returns each
                // non-deleted item that has at least one barcode and, if an inventory is given,
                // stock there. Items with no barcodes never match in this branch.
                return await _context.Items.Where(i =>
                    (i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim().Contains(barcode.ToLower().Trim())))
                    && !i.IsDeleted
                    && ((inventoryId != Guid.Empty)? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId && inv.AvailableQuantity > 0) : true)))
                .Select(item => new Item.MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair
                    {
                        Key = item.Id,
                        Value = item.Name
                    },
                    ItemColor = item.ItemColor,
                    ItemSize = item.ItemSize,
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing = item.IsSizing,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnit.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new MeasureUnit.MeasureUnitModel
                        {
                            MeasureUnit = new KeyValuePair
                            {
                                Key = itemUnit.MeasureUnit.Id,
                                Value = itemUnit.MeasureUnit.Name
                            },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).SingleOrDefault(),
                            SalsePrice = itemUnit.Price,
                            QuantityOfBox = (int)itemUnit.Quantity
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                    }).ToList()
                })
                .ToListAsync();
            }
        }

        /// <summary>
        /// Returns the same model shape as the barcode lookup, but with no barcode or stock
        /// filtering.
        /// </summary>
        public async Task<ICollection<Item.MeasureUnitWQuntityModelCostom>> GetListItemComponent(ItemStatus? itemStatus,string itemName,
            CancellationToken cancellationToken = default)
        {
            // A null or empty itemName turns off the name filter, and a null itemStatus turns off
            // the status filter, so passing neither returns every non-deleted item. Contains makes
            // the name a substring match, and its case sensitivity depends on the database
            // collation.
            var query = _context.Items.Where(item => 
                !item.IsDeleted &&
                (string.IsNullOrEmpty(itemName)? true : item.Name.Contains(itemName))
                && (!itemStatus.HasValue ? true : (item.Status == itemStatus.Value))
                ).Select(item => new Item.MeasureUnitWQuntityModelCostom
                {
                    Item = new KeyValuePair
                    {
                        Key = item.Id,
                        Value = item.Name
                    },
                    ItemColor = item.ItemColor,
                    ItemSize = item.ItemSize,
                    AlertInPurchase = item.AlertInPurchase,
                    IsSizing = item.IsSizing,
                    ItemMeasureUnit = item.ItemMeasureUnits.Select(itemUnit => new ItemMeasureUnit.ItemMeasureUnitCostom
                    {
                        MeasureUnit = new MeasureUnit.MeasureUnitModel
                        {
                            MeasureUnit = new KeyValuePair
                            {
                                Key = itemUnit.MeasureUnit.Id,
                                Value = itemUnit.MeasureUnit.Name
                            },
                            Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault).Select(c => c.Value).FirstOrDefault(),
                            SalsePrice = itemUnit.Price,
                            QuantityOfBox = (int)itemUnit.Quantity
                        },
                        Quantity = itemUnit.Quantity,
                        Price = itemUnit.Price,
                        SecondPrice = itemUnit.SecondPrice,
                        ThirdPrice = itemUnit.ThirdPrice,
                        LastPurchasePrice = itemUnit.LastPurchasePrice,
                    }).ToList()
                });

            // The query runs only here, and the token can cancel the database call.
            return await query.ToListAsync(cancellationToken);
        }

        
    }
}
