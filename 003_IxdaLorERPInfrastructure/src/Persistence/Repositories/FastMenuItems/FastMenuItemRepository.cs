/*
 * Reads the items placed on fast menus, in the two shapes callers need: plain key/value pairs for
 * a selection list, and full sales models for the sales front end. It also finds the menu entry
 * for one item and checks whether an item sits on any menu. Each method is a separate query keyed
 * by either a menu id or an item id; the methods share no state beyond the context.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.FastMenuItems;
using IxdaLor.ERP.Core.Entities.FastMenusItems;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.FastMenuItems
{
    public class FastMenuItemRepository : Repository<FastMenuItem>, IFastMenuItemRepository
    {
        private readonly ERPDbContext _context;

        public FastMenuItemRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        //تابع برای خواندن لیست آیتم ها لیست ار نوع کلید مقدار برای ست کردن در بند
        public async Task<List<KeyValuePair>> GetItemsByFastMenuId(Guid fastMenuId)
        {
            // Each FastMenuItem row of the menu becomes one pair, with the item's id as Key and
            // its name as Value.
            return await _context.FastMenuItems.Include(u => u.Item).Where(i => i.FastMenuId==fastMenuId)
                                                                          .Select(i =>
                                                                          new KeyValuePair()
                                                                          {
                                                                              Key =i.Item.Id,
                                                                              Value=i.Item.Name
                                                                          })
                .ToListAsync();
        }
        //تابع خواندن لیست آیتم های انتخاب شده برای فروش در فرانت فروش
        public async Task<List<SalesModel>> GetItemsAsSalesModelByFastMenuId(Guid fastMenuId)
        {
            // Navigations read inside the Select are translated into this single query, so the
            // Item, its units and barcodes load without Include.
            return await _context.FastMenuItems
        .Where(f => f.FastMenuId == fastMenuId)
        .Select(f => new SalesModel()
        {
            Item = new KeyValuePair()
            {
                Key = f.ItemId,
                Value = f.Item.Name
            },
            IsAlertInSale = f.Item.AlertInSales,
            BoxSizeQuantity = f.Item.ItemMeasureUnits
                .Where(mu => mu.Quantity > 1)
                .Select(mu => mu.Quantity)
                .FirstOrDefault(),

            MeasureUnites = f.Item.ItemMeasureUnits
                 .Select(itemUnit => new ItemUnitsModel()
                 {
                     Id = itemUnit.MeasureUnit.Id,
                     Name = itemUnit.MeasureUnit.Name,
                     Barcode = itemUnit.BarcodesV2.Where(c => c.IsDefault)
                                            .Select(c => c.Value)
                                            .FirstOrDefault(),
                     Price = itemUnit.Price,
                     PiceQuantity = itemUnit.Quantity
                 })
                 .ToList()
        })
        .ToListAsync();
        }
        //تابع خواندن آیتم منو سریع
        public async Task<FastMenuItem> GetFastMenuItemByItemId(Guid itemId)
        {
            // Returns the first menu entry for the item with its Item loaded, or null when the
            // item is on no menu; if several menus hold it, only one entry comes back.
            return await _context.FastMenuItems.Include(u => u.Item).Where(i => i.ItemId == itemId).FirstOrDefaultAsync();
        }
        //تابع برای بررسی وجود آیتم در منو
        public Task<bool> IsExistAsync(Guid id) 
          => _context.FastMenuItems
          .AnyAsync(i=>i.ItemId==id);
    }
}
