/*
 * Adds fast menu item lookups to the generic repository: by item, by menu in two shapes, and an
 * existence check.
 */
using IxdaLor.ERP.Core.Entities.FastMenusItems;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IRepositories.FastMenuItems
{
    public interface IFastMenuItemRepository : IRepository<FastMenuItem>
    {
        Task<FastMenuItem> GetFastMenuItemByItemId(Guid itemId);
        /// <summary>
        /// Gives two views of one fast menu's items: full SalesModel rows here, and shared
        /// KeyValuePair pairs in the next method.
        /// </summary>
        Task<List<SalesModel>> GetItemsAsSalesModelByFastMenuId(Guid fastMenuId);
        Task<List<Core.Shared.KeyValuePair>> GetItemsByFastMenuId(Guid fastMenuId);
        Task<bool> IsExistAsync(Guid id);
    }
}
