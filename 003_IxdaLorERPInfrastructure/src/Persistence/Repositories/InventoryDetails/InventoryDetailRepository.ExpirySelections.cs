/*
 * Reads inventory detail rows, each holding an item's available quantity, purchase price and
 * optional expiry date, and picks out those whose expiry falls inside the item's alarm window. The
 * window test takes the whole days from today's date to the expiry date and keeps the row when
 * that count is at most the item's NumberAlarmDays, so already expired rows, with a negative
 * count, also pass. SelectItemsByExpiry lets the caller choose the projection,
 * SelectItemsThatCanNearlyExpire builds a fixed model and applies the test in memory, and
 * SelectCustomDamagesV2 narrows by locker or inventory and groups by inventory. The three methods
 * share only _context.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
    {
        /// <summary>
        /// Projects inventory detail rows through the caller's target expression, ordered by item
        /// name, and filters them only when isExpiry is false.
        /// </summary>
        public async Task<IEnumerable<TResult>> SelectItemsByExpiry<TResult>(Expression<Func<InventoryDetail, TResult>> target, bool isExpiry)
        {
            // With isExpiry false, only in-stock rows inside the alarm window are kept: an expiry
            // in 5 days with NumberAlarmDays 7 gives 5 <= 7 and is kept, while one 10 days out is
            // dropped.
            if (!isExpiry)
            {
                // Both sides of the subtraction take the Date part, so the time of day cannot
                // change the day count.
                return await _context.InventoryDetails
                    .Where(i => i.AvailableQuantity > 0 && i.ItemExpiryDate != null && (i.ItemExpiryDate.Value.Date - DateTime.Now.Date).Days <= i.Item.NumberAlarmDays)
                    .OrderBy(i => i.Item.Name)
                    .Select(target)
                    .ToListAsync();
            }
            // With isExpiry true, every row is returned with no stock or expiry filter, still
            // sorted by item name.
            return await _context.InventoryDetails
                .OrderBy(i => i.Item.Name)
                .Select(target)
                .ToListAsync();
        }
        /// <summary>
        /// Returns in-stock rows with an expiry date whose remaining days are within the item's
        /// alarm window, as OutputModel values.
        /// </summary>
        public async Task<IEnumerable<OutputModel>> SelectItemsThatCanNearlyExpire()
        {
            // The query fetches every in-stock row that has an expiry date; the window test runs
            // afterwards on the fetched list. Barcode is the value of the unit's default barcode,
            // or null when none is marked default, and a missing purchase invoice detail id
            // becomes Guid.Empty.
            var that = await _context.InventoryDetails
                .AsNoTracking()
                .Where(i => i.AvailableQuantity > 0 && i.ItemExpiryDate != default)
                .Select(u => new OutputModel
                {
                    Item = new()
                    {
                        Key = u.Item.Id,
                        Value = u.Item.Name,
                    },
                    MeasureUnits = u.Item.ItemMeasureUnits.Select(c => new ItemMeasureUnitModel()
                    {
                        Quantity = c.Quantity,
                        Price = c.Price,
                        Barcode = c.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                        LastPurchasePrice = c.LastPurchasePrice,
                    }).ToList(),
                    Quantity = u.AvailableQuantity,
                    NumberAlarmDays = u.Item.NumberAlarmDays,
                    InventoryName = u.Inventory.Name,
                    PurchasePrice = u.PurchasePrice,
                    PurchaseInvoiceDetailId = u.PurchaseInvoicedetailId ?? Guid.Empty,
                    ItemExpiryDate = u.ItemExpiryDate == default ? null : u.ItemExpiryDate,
                    Id = u.Id,
                })
                .ToListAsync();
            // ItemExpiryDate.Value has a value here because the query already dropped rows without
            // an expiry date; a row expiring in 3 days with NumberAlarmDays 2 gives 3 > 2 and is
            // removed.
            var @out = that
                .Where(i => (i.ItemExpiryDate.Value.Date -
                DateTime.Now.Date).Days <= i.NumberAlarmDays)
                .ToList();
            return @out;
        }
        /// <summary>
        /// Builds damage candidates grouped by inventory; number 1 takes every row in scope, any
        /// other number only in-stock rows inside the expiry alarm window.
        /// </summary>
        public async Task<IEnumerable<CustomDamageModelV2>> SelectCustomDamagesV2(int number, Guid? inventoryId, Guid? lockerId)
        {
            // Scope: a lockerId matches on locker alone and ignores inventoryId; otherwise an
            // inventoryId matches that inventory, and with neither all rows qualify. When
            // inventoryId is null the Inventory pair is null, so all rows fall into one group with
            // a null key. Only the item's first measure unit is used, with Price 0 when the item
            // has none, and TotalPurchasePrice is PurchasePrice times AvailableQuantity, for
            // example 2.5 * 4 = 10.
            var @out =
                number == 1 ? await _context.InventoryDetails.AsNoTracking()
                .Where(i => !lockerId.HasValue ? (!inventoryId.HasValue || i.InventoryId == inventoryId) : i.LockerId == lockerId)
                .Select(i => new
                {
                    Inventory = inventoryId == default ? null : new KeyValuePair()
                    {
                        Key = i.Inventory.Id,
                        Value = i.Inventory.Name,
                    },
                    Items = new KeyValuePair()
                    {
                        Key = i.Id,
                        Value = $"({i.Item.Code}) {i.Item.Name}",
                    },
                    ObtainingDate = i.ObtainingDate,
                    Quantity = i.AvailableQuantity,
                    PurchasePrice = i.PurchasePrice,
                    TotalPurchasePrice = i.PurchasePrice * i.AvailableQuantity,
                    MeasureUnits = i.Item.ItemMeasureUnits
                    .Select(c => new ItemMeasureUnitModel()
                    {
                        Measureunit = c.Measureunit.Name,
                        Quantity = c.Quantity,
                        Price = c.Price,
                        Barcode = c.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                    }).FirstOrDefault() ?? new() { Price = 0, Measureunit = null, Barcode = null },
                })
                .GroupBy(i => i.Inventory?.Key)
                .Select(i => new CustomDamageModelV2()
                {
                    Inventory = i.Key,
                    Items = i.Select(i => new CustomDamageItemsV2()
                    {
                        Item = i.Items,
                        Quantity = i.Quantity,
                        ObtainingDate = i.ObtainingDate,
                        Barcode = i.MeasureUnits.Barcode,
                        Measureunit = i.MeasureUnits.Measureunit,
                        Price = i.MeasureUnits.Price,
                        PurchasePrice = i.PurchasePrice,
                        TotalPurchasePrice = i.TotalPurchasePrice,

                    })
                    .ToList()
                })
                .ToListAsync() :
            await _context.InventoryDetails.AsNoTracking()
                .Where(i => !lockerId.HasValue ? (!inventoryId.HasValue || i.InventoryId == inventoryId) : i.LockerId == lockerId)
                .Where(i => i.AvailableQuantity > 0 && i.ItemExpiryDate != default)
                //the summary of the next conditions is that they borders of controlling the expire date of items
                //which is if date greater than item expire date and it's still in inventory 
                .Where(i => i.AvailableQuantity > 0 && i.ItemExpiryDate != default && (i.ItemExpiryDate.Value.Date - DateTime.Now.Date).TotalDays <= i.Item.NumberAlarmDays)
                .Select(i => new
                {
                    Inventory = inventoryId == default ? null : new KeyValuePair()
                    {
                        Key = i.Inventory.Id,
                        Value = i.Inventory.Name,
                    },
                    Items = new KeyValuePair()
                    {
                        Key = i.Id,
                        Value = $"({i.Item.Code}) {i.Item.Name}",
                    },
                    ObtainingDate = i.ObtainingDate,
                    Quantity = i.AvailableQuantity,
                    PurchasePrice = i.PurchasePrice,
                    TotalPurchasePrice = i.PurchasePrice * i.AvailableQuantity,
                    MeasureUnits = i.Item.ItemMeasureUnits
                    .Select(c => new ItemMeasureUnitModel()
                    {
                        Measureunit = c.Measureunit.Name,
                        Quantity = c.Quantity,
                        Price = c.Price,
                        Barcode = c.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                    }).FirstOrDefault() ?? new() { Price = 0, Measureunit = null, Barcode = null },
                })
                .GroupBy(i => i.Inventory?.Key)
                .Select(i => new CustomDamageModelV2()
                {
                    Inventory = i.Key,
                    Items = i.Select(i => new CustomDamageItemsV2()
                    {
                        Item = i.Items,
                        Quantity = i.Quantity,
                        ObtainingDate = i.ObtainingDate,
                        Barcode = i.MeasureUnits.Barcode,
                        Measureunit = i.MeasureUnits.Measureunit,
                        Price = i.MeasureUnits.Price,
                        PurchasePrice = i.PurchasePrice,
                        TotalPurchasePrice = i.TotalPurchasePrice,
                    })
                    .ToList()
                })
                .ToListAsync();
            // Each element holds one inventory key and the list of its item rows.
            return @out;
        }
    }
}
