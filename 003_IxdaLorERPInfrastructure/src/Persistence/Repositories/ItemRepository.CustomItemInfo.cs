/*
 * Finds non-deleted items that have a measure unit carrying a barcode equal to the given string,
 * ignoring case and surrounding spaces. When an inventory ID is given, each match must also have a
 * stock row in that inventory with positive available quantity and either no expiry date or one
 * later than today. One method builds a fixed result model per item. The other applies a
 * projection supplied by the caller to the same filter.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.itemServices;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Utilities.Utility;
using System.Data;
using System.Linq.Expressions;


namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class ItemRepository : Repository<Item>, IItemRepository
{
    /// <summary>
    /// Returns one model per matching item, filled with the matched measure unit, the latest
    /// stock-in time and the stock quantity.
    /// </summary>
    public async Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetCustomItemInfoAsyncNEW(
      string barcode,
      Guid inventoryId)
    {
        int result = 0;
        // A barcode that is not an integer, or that overflows int, leaves result at 0. So "ABC"
        // and "-5" take the first branch, while "0123" parses to 123 and takes the second.
        int.TryParse(barcode, out result);
        // The expiry test compares whole dates, so stock expiring today (not greater than today's
        // date) does not qualify. With Guid.Empty the inventory test is skipped and Quantity is 0.
        // MeasureUnit is the first unit holding the scanned barcode, and its ID becomes UnitId
        // (Guid.Empty when there is none). UnitName falls back to "NA" when the unit or its name
        // is missing or only whitespace. ItemMasureUnitBarcode is that unit's first barcode, which
        // need not be the scanned one. LastInDate is the latest AddedDateTime across every
        // inventory, or null when the item has no inventory rows. The positive-number branch
        // builds the same model and also copies the item's InternalBarcode.
        return result <= 0
            ? (IEnumerable<MeasureUnitWQuntityModelCostom>)await this._context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) && !i.IsDeleted && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId && inv.AvailableQuantity > 0M && (inv.ItemExpiryDate != new DateTime?() ? inv.ItemExpiryDate.Value.Date > DateTime.Now.Date : true)) : true)).Select(i => new
            {
                ItemId = i.ID,
                ItemName = i.Name,
                ItemInternalId = i.ItemHumanId,
                MeasureUnit = ((IEnumerable<ItemMeasureUnit>)i.ItemMeasureUnits).FirstOrDefault<ItemMeasureUnit>(iu => iu.BarcodesV2.Any<Barcode>() && iu.BarcodesV2.Any<Barcode>(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())),
                LastInDate = !i.InventoryDetails.Any() ? new DateTime?() : ((IEnumerable<InventoryDetail>)i.InventoryDetails).Max<InventoryDetail, DateTime?>(x => x.AddedDateTime),
                QuantityInInventory = inventoryId == Guid.Empty ? 0M : i.GetAvailableQuantity(new Guid?(inventoryId), true),
                Description = i.Description
            }).Select(x => new MeasureUnitWQuntityModelCostom()
            {
                ItemId = x.ItemId,
                ItemName = x.ItemName,
                ItemInternalId = x.ItemInternalId,
                LastInDate = x.LastInDate,
                UnitName = x.MeasureUnit == null || x.MeasureUnit.Unit == null || !x.MeasureUnit.Unit.Trim().Any<char>() ? "NA" : x.MeasureUnit.Unit,
                UnitId = x.MeasureUnit == null ? new Guid() : x.MeasureUnit.ID,
                ItemMasureUnitBarcode = x.MeasureUnit != null ? x.MeasureUnit.BarcodesV2.FirstOrDefault().Value : "NA",
                Quantity = x.QuantityInInventory,
                Description = x.Description
            }).ToListAsync<MeasureUnitWQuntityModelCostom>()
            : (IEnumerable<MeasureUnitWQuntityModelCostom>)await this._context.Items.Where(i =>
         i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) && !i.IsDeleted
          && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId &&
          inv.AvailableQuantity > 0M && (inv.ItemExpiryDate != new DateTime?() ? inv.ItemExpiryDate.Value.Date > DateTime.Now.Date : true)) : true)).Select(i =>
                new
                {
                    ItemId = i.ID,
                    ItemName = i.Name,
                    ItemInternalId = i.ItemHumanId,
                    MeasureUnit = ((IEnumerable<ItemMeasureUnit>)i.ItemMeasureUnits).FirstOrDefault<ItemMeasureUnit>(iu => iu.BarcodesV2.Any<Barcode>() && iu.BarcodesV2.Any<Barcode>(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())),
                    LastInDate = !i.InventoryDetails.Any() ? new DateTime?() : ((IEnumerable<InventoryDetail>)i.InventoryDetails).Max<InventoryDetail, DateTime?>(x => x.AddedDateTime),
                    QuantityInInventory = inventoryId == Guid.Empty ? 0M : i.GetAvailableQuantity(new Guid?(inventoryId), true),
                    Description = i.Description,
                    i.InternalBarcode
                }).Select(x => new MeasureUnitWQuntityModelCostom()
                {
                    ItemId = x.ItemId,
                    ItemName = x.ItemName,
                    ItemInternalId = x.ItemInternalId,
                    LastInDate = x.LastInDate,
                    UnitName = x.MeasureUnit == null || x.MeasureUnit.Unit == null || !x.MeasureUnit.Unit.Trim().Any<char>() ? "NA" : x.MeasureUnit.Unit,
                    UnitId = x.MeasureUnit == null ? new Guid() : x.MeasureUnit.ID,
                    ItemMasureUnitBarcode = x.MeasureUnit != null ? x.MeasureUnit.BarcodesV2.FirstOrDefault().Value : "NA",
                    Quantity = x.QuantityInInventory,
                    Description = x.Description,
                    InternalBarcode = x.InternalBarcode
                }).ToListAsync<MeasureUnitWQuntityModelCostom>();
    }

    /// <summary>
    /// The target expression is passed to Select before ToListAsync, so its shape decides which
    /// columns are loaded and what TResult holds.
    /// </summary>
    public async Task<IEnumerable<TResult>> GetCustomItemInfoAsync<TResult>(
      string barcode,
      Guid inventoryId,
      Expression<Func<Item, TResult>> target)
    {
        int result = 0;
        // A failed parse sets result to 0, which sends the call into the first branch.
        int.TryParse(barcode, out result);
        // Both branches apply the same barcode, deletion, stock and expiry filter as
        // GetCustomItemInfoAsyncNEW. They differ from it only in handing each matching Item to the
        // target projection.
        return result <= 0
            ? (IEnumerable<TResult>)await this._context
            .Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) && !i.IsDeleted && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId &&
             inv.AvailableQuantity > 0M && (inv.ItemExpiryDate != new DateTime?() ? inv.ItemExpiryDate.Value.Date > DateTime.Now.Date : true)) : true))
            .Select<Item, TResult>(target).ToListAsync<TResult>()
            : (IEnumerable<TResult>)await this._context.Items.Where(i => i.ItemMeasureUnits.Any(iu => iu.BarcodesV2.Any(b => b.Value.ToLower().Trim() == barcode.ToLower().Trim())) && !i.IsDeleted && (inventoryId != Guid.Empty ? i.InventoryDetails.Any(inv => inv.InventoryId == inventoryId &&
             inv.AvailableQuantity > 0M && (inv.ItemExpiryDate != new DateTime?() ? inv.ItemExpiryDate.Value.Date > DateTime.Now.Date : true)) : true)).Select<Item, TResult>(target).ToListAsync<TResult>();
    }
}
