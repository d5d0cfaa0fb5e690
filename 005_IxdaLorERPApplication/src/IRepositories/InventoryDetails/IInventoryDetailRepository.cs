using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.InventoryDetails
{
    /// <summary>
    /// Repository for stock batches (inventory detail rows) and the item queries built on them.
    /// </summary>
    public interface IInventoryDetailRepository : IRepository<InventoryDetail>
    {
        /// <summary>
        /// If departmentId is left null, no department is specified, so the result is not narrowed
        /// to one department.
        /// </summary>
        Task<decimal> GetUnrealizedIntercompanyProfitAsync(Guid? departmentId = null);
        Task<IEnumerable<InventoryDetail>> GetByItemId(Guid inventoryId, Guid itemId);

        /// <summary>
        /// Gets batches for consumption (UI picker dropdown). Expired batches are excluded by default
        /// unless explicitly included for corrective / reverse flows.
        /// </summary>
        Task<IEnumerable<InventoryDetail>> GetByItemIdForConsumption(Guid inventoryId, Guid itemId, bool includeExpired = false);
        /// <summary>
        /// Lookup by an Id together with an item Id, which can return several rows.
        /// </summary>
        Task<IEnumerable<InventoryDetail>> GetInventoryDetailsById(Guid id, Guid itemId);
        Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<InventoryDetail, TResult>> target);
        Task<IEnumerable<TResult>> GetExpirationAlertItemAsync<TResult>(Expression<Func<InventoryDetail, TResult>> target, bool isExpiry);
        /// <summary>
        /// Returns the batch that a given purchase invoice line created in an inventory, or null if
        /// there is none.
        /// </summary>
        Task<InventoryDetail?> GetInventoryDetails(Guid inventoryId, Guid PurchaseInvoicedetailId);
        /// <summary>
        /// A null inventoryId is allowed, and the predicate, when given, narrows the rows further.
        /// </summary>
        Task<IEnumerable<InventoryDetail>> GetInventoryDetailsByInventoryId(Guid? inventoryId, Expression<Func<InventoryDetail, bool>>? predicate = null);
        /// <summary>
        /// A getAll flag, an optional inventory, an optional locker and a number select the rows
        /// for damage entry.
        /// </summary>
        Task<IEnumerable<CustomDamageModelV2>> GetInventoryDetailsAsync(bool getAll, Guid? inventoryId, Guid? lockerId, int number, Expression<Func<InventoryDetail, bool>>? predicate = null);
        Task<IEnumerable<ItemNearFinishModel>> GetItemNearFinishAsync(Guid? departmentId = null);
        /// <summary>
        /// The calculation type chooses how the inventories are valued; GetInventoriesPriceAsync
        /// below returns the total as one number.
        /// </summary>
        Task<IEnumerable<InventoriesPriceModel>> CalculateInventoriesPrice(CalculationType calculationType);
        Task<IEnumerable<InventoryDetail>> GetByItemIdWithoutExpireDate(Guid itemId);
        /// <summary>
        /// Available quantity of one item within a single inventory, unlike the cross-inventory
        /// total below.
        /// </summary>
        Task<decimal> GetItemAvailableQuantityAsync(Guid inventoryId, Guid itemId);

        /// <summary>
        /// Total BASE-unit (carton-level) quantity of an item across ALL
        /// inventories. This is the qty the multi-branch request banner should show:
        /// the item-level total, not the per-inventory figure.
        /// </summary>
        Task<decimal> GetGlobalOnHandBaseQuantityAsync(Guid itemId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Non-generic search that returns OutputModel rows directly.
        /// </summary>
        Task<IEnumerable<OutputModel>> SearchAsync(FilterModel model);
        Task<decimal> GetInventoriesPriceAsync(CalculationType calculationType);
        Task<IEnumerable<Core.Models.ItemComponent.Item.SalesModel>> GetItemsByNameAsync(string name, Guid inventoryId);
        /// <summary>
        /// For daily sales: items that are missing from the main inventory but present elsewhere;
        /// allowedDepartmentIds, when given, limits which departments count.
        /// </summary>
        Task<IEnumerable<IxdaLor.ERP.Core.Models.SalesInvoiceDetail.DailySalesReportModel>> GetItemsThatNotAvailableInMainInventoryAndAvailableInOther(Guid mainInventoryId, IReadOnlyCollection<Guid>? allowedDepartmentIds = null);
        Task<IEnumerable<Core.Models.ItemComponent.Item.SalesModel>> AdvancedSearchOrigenNumberAsync(string name, Guid inventoryId);

        /// <summary>
        /// V3: Gets inventory details with OnHandBaseMeasureUnit quantities.
        /// </summary>
        Task<IEnumerable<CustomDamageModelV3>> GetInventoryDetailsV3Async(bool getAll, Guid? inventoryId, Guid? lockerId, int number = 0, Expression<Func<InventoryDetail, bool>>? predicate = null);

        /// <summary>
        /// Search items version 3 with OnHandBaseMeasureUnit quantities.
        /// </summary>
        Task<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<CustomDamageModelV3>> SearchItemV3Async(Core.Models.FilterModelV3 model);

        /// <summary>
        /// Rebuilds the denormalized InventoryDetail.ItemDescription from the current item name.
        /// Pass an itemId to target a single item, or null to sweep all rows.
        /// </summary>
        Task ResyncItemNamesAsync(Guid? itemId = null);

        /// <summary>
        /// V3: Search items aggregated by item - Returns only ONE batch per item
        /// (the batch with the nearest expiry date) with OnHandBaseMeasureUnit quantities.
        /// </summary>
        Task<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<CustomDamageModelV3>> SearchItemAggregatedV3Async(Core.Models.FilterModelV3 model);

        /// <summary>
        /// Gets all batches (inventory details) for a specific item that are in a specific inventory.
        /// </summary>
        Task<IEnumerable<InventoryDetail>> GetBatchesForItemInInventoryAsync(Guid itemId, Guid inventoryId);

        /// <summary>
        /// Search items by name and inventory ID with optional space omission.
        /// </summary>
        /// <param name="name">Item name to search for</param>
        /// <param name="inventoryId">Inventory ID to filter by</param>
        /// <returns>Items matching the search criteria</returns>
        Task<IEnumerable<Core.Models.ItemComponent.Item.SalesModel>> GetItemsByNameAsync(string name, Guid inventoryId, bool inclusive = false, bool IncludeSpace = false, bool AnyWord = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// V3: Search inventory adjustment (depreciation) rows.
        /// </summary>
        Task<IxdaLor.ERP.Core.Models.Pagination.PaginationModel<CustomAdjustmentModelV3>> SearchV3Async(Core.Models.FilterModelV3 model);

        /// <summary>
        /// Searches for items by barcode. Returns matching items with inventory details.
        /// </summary>
        Task<IEnumerable<Core.Models.ItemComponent.Item.SalesModel>> GetItemsByBarCodeAsync(string itemBarcode, Guid inventoryId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets expiration alert items.
        /// </summary>
        Task<IEnumerable<Core.Models.InventoryDetails.OutputModel>> GetExpirationAlertItemAsync(bool isExpiry);
    }
}
