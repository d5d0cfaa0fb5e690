/*
 * Adds group-membership reads to the generic ItemGroupItem repository: an item's group, group
 * contents as pairs or sales models, and an existence check.
 */
using IxdaLor.ERP.Core.Entities.ItemGroupItems;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IRepositories.ItemGroupItems
{
    public interface IItemGroupItemReposirory : IRepository<ItemGroupItem>
    {
        Task<Guid> GetItemGroupIdAsync(Guid itemId);
        Task<ItemGroupItem> GetItemGroupItemByItemId(Guid itemId);
        Task<List<Core.Shared.KeyValuePair>> GetItemsByItemGroupId(Guid itemGroupId);
        /// <summary>
        /// The extra itemId parameter is what sets this apart from GetAllItemsInGroupAsync; both
        /// take a group id and an inventory id.
        /// </summary>
        Task<List<GroupItemSalesModel>> GetOtherItemsInGroupAsync(Guid groupId, Guid inventoryId, Guid itemId);
        Task<List<GroupItemSalesModel>> GetAllItemsInGroupAsync(Guid groupId, Guid inventoryId);
        Task<bool> IsExistAsync(Guid id);
    }
}
