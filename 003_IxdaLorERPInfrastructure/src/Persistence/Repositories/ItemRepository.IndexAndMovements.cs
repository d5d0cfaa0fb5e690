/*
 * Lists items in pages of 20 with their stock, confirms a stock move between measure units, and
 * builds read models for offline sync. The listing overloads share a shape: fetch one page, count
 * the matching items in a separate query, then wrap both in a pagination model whose Data is null
 * when the page is empty. Move confirmation runs one batched SQL command, so its statements apply
 * in order. The stock delta feed reads the database clock, walks item movements with a keyset
 * cursor of timestamp plus item id, and returns current stock per changed item.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Authentication;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Exceptions;
using IxdaLor.ERP.Application.Extensions;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Enums;
using IxdaLor.ERP.Core.Models.DashboardComponent;
using IxdaLor.ERP.Core.Models.EventManager;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Reports;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure.Persistence.Context;
using System.Linq.Expressions;
using System.Text.Json;
using ItemModel = IxdaLor.ERP.Core.Models.ItemComponent.Item;
using ItemFilterModel = IxdaLor.ERP.Core.Models.ItemComponent.FilterModel;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class ItemRepository(ApplicationDbContext context) : Repository<Item>(context), IItemRepository
{
    /// <summary>
    /// With an Id, the filter covers that item and the ids GetChildTree returns for it; without
    /// one, it covers all items not marked deleted. Rows come from raw SQL that sums measure-unit
    /// stock per item. Only units with SalableInventory above 0 enter the sums, and both the
    /// Saleable and Available columns read the same sums.
    /// </summary>
    public async Task<PaginationModel<ItemModel.IndexModel>> GetPaginationIndex(ItemFilterModel model)
    {
        Expression<Func<Item, bool>> predicate = null;

        List<Guid?> ids = null;
        if (model.Id is not null)
        {
            ids = new List<Guid?> { model.Id };

            ids.AddRange(GetChildTree(model.Id.Value));

            // The lambda captures the ids list, so EF sends it as an IN list over the same ids the
            // SQL filter uses.
            predicate = x => ids.Contains(x.Id) && !x.IsDeleted;
        }
        else
        {
            predicate = x => !x.IsDeleted;
        }

        // The total is counted with the LINQ predicate, over the id plus its child tree. The page
        // rows come from raw SQL filtering on the same ids.
        var pagination = await _context.Items.Where(predicate).CountAsync();

        // Builds positional placeholders starting at {2}, so three ids give "AND [Id] IN
        // ({2},{3},{4})". Without an Id filter, nothing is appended to the WHERE clause.
        var idFilter = ids is null ? "" : "AND [Id] IN (" + string.Join(",", ids.Select((_, i) => "{" + (i + 2) + "}")) + ")";

        var pages = pagination.Pages(model.Page, 20);

        // In this interpolated string, {idFilter} is spliced in at once, while {{1}} becomes a
        // literal {1} that SqlQueryRaw binds as the offset parameter. The 20 in FETCH NEXT must
        // match the page size used for the offset and the Take field.
        var sqlQueryGrouped = @$"SELECT [Id] ,[Name] , [ItemCode] ,[ItemType] ,[PurchaseUnit] ,[SellingUnit] ,
				CASE WHEN [sub].[Quantity] is not null then [sub].[Quantity] else 0 END as [SaleableInventory],
				CASE WHEN [sub].[QuantityOnFloor] is not null then [sub].[QuantityOnFloor] else 0 END as [SaleableInventoryOnFloor],
				CASE WHEN [sub].[Quantity] is not null then [sub].[Quantity] else 0 END as [AvailableInventory],
				CASE WHEN [sub].[QuantityOnFloor] is not null then [sub].[QuantityOnFloor] else 0 END as [AvailableInventoryOnFloor]  

				FROM [Items] [srp]

				LEFT JOIN
				(select[ItemId],SUM([ItemMeasureUnits].[SalableInventory]) as [Quantity] ,SUM([ItemMeasureUnits].[SalableInventoryOnFloor]) as [QuantityOnFloor] from [ItemMeasureUnits] WHERE [ItemMeasureUnits].[SalableInventory]> 0 GROUP BY [ItemMeasureUnits].[ItemId])

				as [sub] ON [sub].[ItemId] = [srp].[Id]

				WHERE [IsDeleted] = 0 {idFilter}    ORDER BY[Name] OFFSET {{1}} ROWS FETCH NEXT 20 ROWS ONLY";


        // {0} is not used in the SQL; the ids of an Id filter follow from {2} on. The first argument is still
        // always passed so that {1} stays the offset, for example page 2 gives OFFSET 40.
        var args = new List<object> { model.Id ?? Guid.Empty, model.Page * 20 };
        // The ids are appended in the same order their placeholders were numbered, so ids[0] binds
        // to {2}.
        if (ids is not null) args.AddRange(ids.Cast<object>());
        // SqlQueryRaw maps result columns by name onto IndexModel properties, so the SQL aliases
        // must keep those property names.
        var data = await _context.Database.SqlQueryRaw<ItemModel.IndexModel>(sqlQueryGrouped, args.ToArray()).ToListAsync();

        // Skip reports page times 20, or 0 for page 0 and below; Pages and TotalPages both take
        // the value from the Pages helper.
        return new PaginationModel<ItemModel.IndexModel>
        {
            Status = true,
            Data = data.Count == 0 ? null : data,
            Pages = pages.Pages,
            Take = 20,
            Skip = model.Page > 0 ? model.Page * 20 : 0,
            CurrentPage = model.Page,
            TotalCount = pagination,
            TotalPages = pages.Pages
        };
    }
    /// <summary>
    /// For a composite parent, SaleableInventory is the smallest child SaleableInventory divided by
    /// SellingMultipleBasePack. For example, children holding 12 and 30 with a base pack of 4 give
    /// 12 / 4 = 3. A parent with no children shows 0, and other items show their own value.
    /// </summary>
    public async Task<PaginationModel<ItemModel.IndexModel>> GetPaginationIndex(Expression<Func<Item, bool>>? predicate, int page = 0)
    {
        var data = await _context.Items.Where(predicate).Skip(page * 20).Take(20).Select(x => new ItemModel.IndexModel
        {

            Id = x.Id,
            Name = x.Name,
            ItemCode = x.ItemCode,
            SaleableInventory = x.IsParentComposite ?

              x.ChildComponentItems.Count > 0 ?
                x.ChildComponentItems.Select(x => x.SaleableInventory).Min() / x.SellingMultipleBasePack : 0
            : x.SaleableInventory,

            PurchaseUnit = x.PurchaseUnit,
            SellingUnit = x.SellingUnit,

        }).ToListAsync();

        // The count is a second query run after the page is fetched, so rows written in between
        // can make the total disagree with the page.
        var pagination = await _context.Items.Where(predicate).CountAsync();

        var pages = pagination.Pages(page);

        return new PaginationModel<ItemModel.IndexModel>
        {
            Status = true,
            Data = data.Count == 0 ? null : data,
            Take = 20,
            Skip = page > 0 ? page * 20 : 0
            ,
            Pages = pages.Pages,
            CurrentPage = page,
            TotalCount = pagination,
            TotalPages = pages.Pages

        };
    }
    /// <summary>
    /// Works like the predicate-only overload, adds ItemType to each row and can also narrow the
    /// results to composite or non-composite items.
    /// </summary>
    public async Task<PaginationModel<ItemModel.IndexModel>> GetPaginationIndex(Expression<Func<Item, bool>>? predicate, bool? isParentComposite, int page = 0)
    {
        var query = _context.Items.Where(predicate);
        if (isParentComposite is not null)
        {
            // A null isParentComposite leaves the query unfiltered on that column.
            query = query.Where(x => x.IsParentComposite == isParentComposite);
        }


        var data = await query.Skip(page * 20).Take(20).Select(x => new ItemModel.IndexModel
        {

            Id = x.Id,
            Name = x.Name,
            ItemCode = x.ItemCode,
            ItemType = x.ItemType,
            SaleableInventory = x.IsParentComposite ?

              x.ChildComponentItems.Count > 0 ?
                x.ChildComponentItems.Select(x => x.SaleableInventory).Min() / x.SellingMultipleBasePack : 0
            : x.SaleableInventory,

            PurchaseUnit = x.PurchaseUnit,
            SellingUnit = x.SellingUnit,

        }).ToListAsync();

        // The count runs on the same composed query, so the total honours the composite filter
        // too.
        var pagination = await query.CountAsync();

        var pages = pagination.Pages(page);

        return new PaginationModel<ItemModel.IndexModel>
        {
            Status = true,
            Data = data.Count == 0 ? null : data,
            Take = 20,
            Skip = page > 0 ? page * 20 : 0
            ,
            Pages = pages.Pages,
            CurrentPage = page,
            TotalCount = pagination,
            TotalPages = pages.Pages

        };
    }

    /// <summary>
    /// Confirms a move in one batch. It marks the move done, subtracts detail quantities from the
    /// source measure units and adds them to the target units. It also sets Sign on the matching
    /// movement rows. Last, it recomputes each touched item's totals from its measure units. The
    /// recompute comes last so the item totals include both the subtraction and the addition.
    /// </summary>
    public async Task ItemMovementsAsync(Move model)
    {
        // The current user's id is bound to {1} and stored as the move's ConfirmedCreatedBy.
        var createdBy = GetCurrentUser();

        // {0} and {1} are bound as parameters, and @MoveId holds {0} for reuse in every statement.
        // Source units take their floor change from a parent detail flagged 1, and target units
        // from one flagged 2. Movement rows that both Sign updates match end with Sign 1, because
        // the later update runs last.
        var sqlCommand = @"DECLARE @MoveId UNIQUEIDENTIFIER = {0};
UPDATE movement SET IsDone = 1, [UpdatedAt] = GETDATE(), ConfirmedCreatedBy = {1} FROM Moves movement WITH(ROWLOCK) WHERE movement.Id = @MoveId; 
UPDATE id SET SalableInventory = id.SalableInventory - md.Quantity, SalableInventoryOnFloor = id.SalableInventoryOnFloor - mdd.Quantity,
SalableMaximum = id.SalableMaximum - md.Quantity, SalableMaximumOnFloor = id.SalableMaximumOnFloor - mdd.Quantity, [UpdatedAt] = GETDATE(), LastMovedAt = GETDATE() FROM ItemMeasureUnits id WITH(ROWLOCK) JOIN MoveDetails md ON md.ItemMeasureUnitFromId = id.Id
LEFT JOIN MoveDetails mdd ON mdd.Id = md.ParentId AND mdd.Flag = 1 WHERE md.MoveId = @MoveId; 
UPDATE [ItemMovements] SET [ItemMovements].[Quantity] = md.Quantity, [ItemMovements].[Sign] = 0, UpdatedAt = GETDATE() FROM [ItemMovements] WITH(ROWLOCK) JOIN [MoveDetails] md ON md.Id = [ItemMovements].ReferenceId AND
[ItemMovements].ReferenceType = 1 WHERE [ItemMovements].ReferenceId IN(SELECT Id FROM [MoveDetails] WHERE MoveId = @MoveId); 
UPDATE id SET SalableInventory = id.SalableInventory + md.Quantity, SalableInventoryOnFloor = id.SalableInventoryOnFloor + mdd.Quantity,
SalableMaximum = id.SalableMaximum + md.Quantity, SalableMaximumOnFloor = id.SalableMaximumOnFloor + mdd.Quantity, [UpdatedAt] = GETDATE(), LastMovedAt = GETDATE() FROM ItemMeasureUnits id WITH(ROWLOCK) JOIN MoveDetails md ON md.ItemMeasureUnitToId = id.Id
LEFT JOIN MoveDetails mdd ON mdd.Id = md.ParentId AND mdd.Flag = 2 WHERE md.MoveId = @MoveId; 
UPDATE [ItemMovements] SET [ItemMovements].[Quantity] = md.Quantity, [ItemMovements].[Sign] = 1, UpdatedAt = GETDATE() FROM [ItemMovements] WITH(ROWLOCK) JOIN [MoveDetails] md ON md.Id = [ItemMovements].ReferenceId AND
[ItemMovements].ReferenceType = 1 WHERE [ItemMovements].ReferenceId IN(SELECT Id FROM [MoveDetails] WHERE ([MoveDetails].Flag = 2 AND ParentId IS NULL) AND MoveId = @MoveId);
UPDATE [Items] SET [Items].SalableInventory = mm.SalableInventory,[Items].SalableInventoryOnFloor = mm.SalableInventoryOnFloor FROM [Items]
WITH(ROWLOCK) JOIN 
(SELECT [ItemMeasureUnits].ItemId, SUM([ItemMeasureUnits].SalableInventory) AS SalableInventory, SUM([ItemMeasureUnits].SalableInventoryOnFloor) AS SalableInventoryOnFloor FROM [ItemMeasureUnits] WITH(ROWLOCK) 
	WHERE [ItemMeasureUnits].ItemId IN ((SELECT im.ItemId FROM [ItemMeasureUnits] im WITH(ROWLOCK) JOIN [MoveDetails] md ON md.ItemMeasureUnitToId = im.Id AND md.MoveId = @MoveId)
	UNION(SELECT im.ItemId FROM [ItemMeasureUnits] im WITH(ROWLOCK) JOIN [MoveDetails] md ON md.ItemMeasureUnitFromId = im.Id AND md.MoveId = @MoveId)) GROUP BY [ItemMeasureUnits].ItemId) mm ON [Items].Id = mm.ItemId;
	";

        try
        {
            // All statements go to the server in one ExecuteSqlRawAsync call, with the move id and
            // the user id as the two parameters.
            await _context.Database.ExecuteSqlRawAsync(sqlCommand, model.Id, createdBy.Id);

        }
        catch (SqlException ex)
        {
            // SQL errors reach callers as SqlExecuteException; any other failure is rethrown as a
            // plain Exception with the same message.
            throw new SqlExecuteException(ex.Message, ex.InnerException);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex.InnerException);
        }
    }
    // ----------------------------------------------------------------
    // Offline Sync methods
    // ----------------------------------------------------------------
    public async Task<IEnumerable<ItemModel.SaleableItemModel>> GetSaleableItemsAsync(Expression<Func<Item, bool>>? predicate)
    {
        // The not-deleted default applies only when the caller passes null. A caller's predicate
        // replaces it entirely, so deleted items appear unless that predicate excludes them.
        predicate ??= x => !x.IsDeleted;

        // The nested measure units, with their unit and measure, are projected in the same query,
        // and nothing is tracked.
        return await _context.Items
            .AsNoTracking()
            .Where(predicate)
            .Select(x => new ItemModel.SaleableItemModel
            {
                Id = x.Id,
                Name = x.Name,
                ItemType = x.ItemType,
                SellingUnit = x.SellingUnit,
                MeasureUnits = x.ItemMeasureUnits
                    .Select(im => new ItemMeasureUnit.SaleableMeasureUnitModel
                    {
                        Id = im.Id,
                        SalableInventory = im.SalableInventory,
                        MeasureUnit = new ItemMeasureUnit.MeasureUnitModel
                        {
                            Id = im.MeasureUnit.Id,
                            Quantity = im.MeasureUnit.Quantity,
                            Measure = new ItemMeasureUnit.MeasureModel
                            {
                                Id = im.MeasureUnit.Measure.Id,
                                Shortcut = im.MeasureUnit.Measure.Shortcut
                            }
                        }
                    })
                    .ToList()
            })
            .ToListAsync();
    }

    /// <summary>
    /// Units are ordered by ascending unit quantity. Id carries the MeasureUnitId, not the
    /// item-measure-unit row id, and DefaultPrice is always 0. An item with no units gives an empty
    /// list.
    /// </summary>
    public async Task<ICollection<ItemModel.MeasureUnitWQuntityModelCostom>> GetItemMeasureUnitsAsync(Guid itemId)
    {
        var data = await _context.ItemMeasureUnits
            .AsNoTracking()
            .Where(im => im.ItemId == itemId)
            .OrderBy(im => im.MeasureUnit.Quantity)
            .Select(im => new ItemModel.MeasureUnitWQuntityModelCostom
            {
                Id = im.MeasureUnitId,
                Quantity = im.MeasureUnit.Quantity,
                DefaultPrice = 0
            })
            .ToListAsync();

        return data;
    }

    /// <summary>
    /// Computes a stock-delta feed over an opaque cursor window. Only items whose
    /// stock changed (measure-unit movements) are returned, so the client pulls just
    /// the delta instead of the full catalog.
    ///
    /// The upper bound is clamped to now-60s so the in-flight tail is left to the
    /// next window.
    /// </summary>
    public async Task<StockDeltaResultModel> GetStockDeltaAsync(StockDeltaFilterModel filter, CancellationToken cancellationToken = default)
    {
        // Server clock means the cursor is gap-free regardless of client skew.
        var now = await _context.Database
            .SqlQuery<DateTime>($"SELECT GETDATE() AS [Value]")
            .SingleAsync(cancellationToken);

        // Latest instant that will be included in this window. Rows newer than this are
        // still being written (they may belong to a transaction that has not committed);
        // they are left for the next window. 60s back so the in-flight tail is skipped too.
        var upperBound = now.AddSeconds(-60);

        // A missing or unreadable cursor tells the client to load a full baseline and then resume
        // from upperBound.
        if (!TryParseCursor(filter.Cursor, out var since, out var afterItemId))
        {
            return new StockDeltaResultModel { Cursor = FormatCursor(upperBound), BaselineRequired = true };
        }

        // A movement qualifies if it is newer than since, or at exactly since with an item id
        // above afterItemId, and not newer than upperBound. Grouping keeps each item's latest such
        // time. The database orders by that time and then by item id, matching the cursor's
        // tie-break.
        var changeQuery = _context.ItemMovements.AsNoTracking()
            .Where(m => m.CreatedAt != null && (m.CreatedAt > since || afterItemId != null && m.CreatedAt == since && m.ItemMeasureUnit.ItemId.CompareTo(afterItemId.Value) > 0) && m.CreatedAt <= upperBound)
            .GroupBy(m => m.ItemMeasureUnit.ItemId)
            .Select(g => new
            {
                ItemId = g.Key,
                LastMovedAt = g.Max(m => m.CreatedAt!.Value)
            })
            .OrderBy(x => x.LastMovedAt).ThenBy(x => x.ItemId);

        // Fetches one extra row to learn whether more remain without a count: MaxItems 50 takes
        // 51, and 51 results mean hasMore before trimming back to 50.
        var changed = await changeQuery.Take(filter.MaxItems + 1).ToListAsync(cancellationToken);
        var hasMore = changed.Count > filter.MaxItems;
        if (hasMore)
        {
            changed = changed.Take(filter.MaxItems).ToList();
        }

        // When the page is full, the cursor names the newest timestamp returned and its item, so
        // the next call resumes after that row and each changed item is reached once.
        var nextCursor = hasMore && changed.Count > 0
            ? FormatCursor(changed[^1].LastMovedAt, changed[^1].ItemId)
            : FormatCursor(upperBound);

        // Deleted items are still looked up, so their IsDeleted flag reaches the client.
        var ids = changed.Select(x => x.ItemId).ToList();
        // The flag is read once and enters the query as a constant, so each item is summed from
        // either SalableInventory or AvailableQuantity.
        var sellable = SellableForSync();

        var baseQuery = _context.Items.AsNoTracking().Where(i => ids.Contains(i.Id));
        // The rows follow database order, not the order of the changed list. SUM over no detail
        // rows yields null, which ?? turns into 0.
        var rows = await baseQuery
            .Select(i => new StockDeltaItemModel
            {
                Item = new KeyValuePair { Key = i.Id, Value = i.Name},
                IsDeleted = i.IsDeleted,
                StockQuantity = _context.InventoryDetails
                    .Where(d => d.ItemId == i.Id)
                    .Sum(d => sellable ? d.SalableInventory : d.AvailableQuantity) ?? 0
            })
            .ToListAsync(cancellationToken);

        // When hasMore is false, the cursor is upperBound, so the next window starts where this
        // one ended.
        return new StockDeltaResultModel
        {
            Items = rows,
            Cursor = nextCursor,
            HasMore = hasMore
        };
    }
}
