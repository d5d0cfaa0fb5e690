/*
 * Returns one page of inventory detail rows, projected to damage models, for a filter model. It
 * narrows the query by available quantity, inventory, locker and edit-damage state, then runs an
 * item search if one is given. It first reads just the ids of the requested page, in item-name
 * order, and then loads the full rows for those ids. A total count is run only when the page alone
 * cannot give the total.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails
{
    public partial class InventoryDetailRepository : Repository<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>, IxdaLor.ERP.Application.IRepositories.InventoryDetails.IInventoryDetailRepository
    {
        public async System.Threading.Tasks.Task<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<IxdaLor.ERP.Core.Models.InventoryDetails.CustomDamageModelV3>> GetPaginatedInventoryDetailsV3Async(IxdaLor.ERP.Core.Models.FilterModelV3 model)
        {
            System.Collections.Generic.List<System.Guid> pageIds;
            int total;
            System.Collections.Generic.List<IxdaLor.ERP.Core.Models.InventoryDetails.CustomDamageModelV3> data;
            System.Linq.IQueryable<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail> queryable;
            // With ShowFinishedQuntity set, rows with zero available quantity are kept. Otherwise
            // a row needs at least one available unit.
            queryable = (model.ShowFinishedQuntity ? this._context.InventoryDetails.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail i) => i.AvailableQuantity >= 0) : this._context.InventoryDetails.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail i) => i.AvailableQuantity >= 1)).AsQueryable<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>();
            // An empty InventoryId means all inventories.
            if (model.InventoryId != System.Guid.Empty)
            {
                queryable = queryable.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail i) => i.InventoryId == model.InventoryId);
            }
            System.Guid? lockerId = model.LockerId;
            System.Guid guid = System.Guid.Empty;
            // The outer test lets a null or non-empty LockerId through, and the inner null check
            // drops the null case. So the locker filter runs only for a non-null, non-empty id.
            if (lockerId.GetValueOrDefault() != guid || lockerId == null)
            {
                lockerId = model.LockerId;
                if (lockerId != null)
                {
                    queryable = queryable.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail i) => i.Item.LockerId != null && (System.Guid?)i.Item.LockerId == model.LockerId);
                }
            }
            // The filter runs only when exactly one of the two flags is set; with both or neither
            // set, rows are not filtered by edit state. A row matches when its item has an EDIT
            // damage whose Number equals model.Number.
            if (model.ShowEditItem && !model.ShowNotEditItem)
            {
                queryable = queryable.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail i) => i.Item.ItemDamageDetails.Any<IxdaLor.ERP.Core.Entities.ItemDamageDetails.ItemDamageDetail>((IxdaLor.ERP.Core.Entities.ItemDamageDetails.ItemDamageDetail c) => c.ItemDamage.Number == model.Number && (int)c.ItemDamage.DamageState == (int)IxdaLor.ERP.Core.Enumerables.Enumerations.ItemDamageState.EDIT));
            }
            else if (!model.ShowEditItem && model.ShowNotEditItem)
            {
                queryable = queryable.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail i) => !i.Item.ItemDamageDetails.Any<IxdaLor.ERP.Core.Entities.ItemDamageDetails.ItemDamageDetail>((IxdaLor.ERP.Core.Entities.ItemDamageDetails.ItemDamageDetail c) => c.ItemDamage.Number == model.Number && (int)c.ItemDamage.DamageState == (int)IxdaLor.ERP.Core.Enumerables.Enumerations.ItemDamageState.EDIT));
            }
            int skip;
            // CurrentPage is 1-based: page 3 with PageSize 20 skips 40 rows.
            skip = (model.CurrentPage - 1) * model.PageSize;
            // Awaited before the search and the ItemName ordering below are built and run.
            await this.ResyncItemNamesAsync(default(System.Guid?));
            if (!string.IsNullOrEmpty(model.SearchItem))
            {
                queryable = await this.ApplyItemSearchAsync(queryable, model.SearchItem);
            }
            // One extra id is read past the page so the method can tell whether a next page exists
            // without counting. Ordering by Id after ItemName gives rows with equal names a fixed
            // order, so consecutive pages neither overlap nor skip rows.
            pageIds = await queryable.OrderBy<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail, string>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail u) => u.ItemName).ThenBy<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail, System.Guid>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail u) => u.Id).Skip<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>(skip).Take<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>(model.PageSize + 1).Select<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail, System.Guid>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail u) => u.Id).ToListAsync<System.Guid>(default(System.Threading.CancellationToken));
            // With PageSize 20, getting 21 ids sets the flag, and the 21st id is dropped.
            bool flag = pageIds.Count > model.PageSize;
            if (flag)
            {
                pageIds.RemoveAt(pageIds.Count - 1);
            }
            // Filtering by the id list does not keep the list's order, so the same ordering is
            // applied again here. model.Number is passed on for the projection.
            data = await this.ProjectDamagePageAsync(queryable.Where<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail u) => pageIds.Contains(u.Id)).OrderBy<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail, string>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail u) => u.ItemName).ThenBy<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail, System.Guid>((IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail u) => u.Id), model.Number);
            // A full count is needed when more rows follow this page, or when a page past the end
            // comes back empty and skip would overstate the total.
            if (flag || (pageIds.Count == 0 && skip > 0))
            {
                total = await queryable.CountAsync<IxdaLor.ERP.Core.Entities.InventoryDetails.InventoryDetail>(default(System.Threading.CancellationToken));
            }
            else
            {
                // Otherwise this is the last page: page 3 of size 20 holding 7 ids gives a total
                // of 47.
                total = skip + pageIds.Count;
            }
            // The requested page number and size are returned as given, even when the page is
            // empty.
            return new IxdaLor.ERP.Core.Models.Pagination.PaginationModel<IxdaLor.ERP.Core.Models.InventoryDetails.CustomDamageModelV3>
            {
                Data = data,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize
            };
        }
    }
}
