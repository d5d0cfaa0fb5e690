using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.BarcodeReaders;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;
using Enum = IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Represents a repository for managing <see cref="Item"/> entities.
/// Provides methods for issuing, resolving, and checking barcode existence,
/// as well as other item-related operations.
/// </summary>
public interface IItemRepository : IRepository<Item>
{
    /// <summary>
    /// Determines whether an item with the specified name exists in the repository.
    /// </summary>
    /// <param name="name">The name of the item to check for existence.</param>
    /// <returns><see langword="true"/> if an item with the specified name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>Checks whether the specified barcode is already in use (case-insensitive).</summary>
    Task<bool> IsBarcodeExistAsync(string barcode);

    /// <summary>
    /// Determines whether an item with the specified numeric code exists in the system.
    /// </summary>
    /// <param name="ItemNumber">The numeric code identifying the item to check for existence.</param>
    /// <returns>A task that represents the asynchronous operation. The task result is <see langword="true"/> if an item
    /// with the specified code exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(int ItemNumber);

    /// <summary>
    /// Gets the highest automatically generated Item Number currently in use (across all branches),
    /// so the next generated number can be allocated as max + 1.
    /// </summary>
    /// <returns>The maximum Item Number in use across all branches, or <c>0</c> if there are none.</returns>
    Task<int> GetLastItemNumberAsync();

    /// <summary>
    /// Allocates the next free globally-unique, ascending Item Number atomically (row-locked), so
    /// concurrent creations on different branches never receive the same number. Starts above both the
    /// highest existing Item Number and the highest preserved POS barcode of all-digit barcodes.
    /// </summary>
    /// <returns>The next free Item Number.</returns>
    Task<int> GetNextItemNumberAsync();

    /// <summary>
    /// Atomically reserves the next <paramref name="count"/> consecutive free globally-unique Item Numbers
    /// (one row-lock), avoiding per-row lock contention when importing many items. Returned ascending.
    /// </summary>
    Task<List<int>> GetNextItemNumbersAsync(int count);

    /// <summary>
    /// Determines whether an item with the specified name exists, for validation during updates.
    /// </summary>
    /// <param name="id">The unique identifier of the item being updated (excluded from check).</param>
    /// <param name="name">The name to check for existence.</param>
    /// <returns><see langword="true"/> if an item with matching name exists (excluding <paramref name="id"/>); otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>Checks whether the specified barcode is already used by another item (case-insensitive).</summary>
    Task<bool> IsBarcodeExistAsync(Guid id, string barcode);

    /// <summary>
    /// Determines whether an item exists with the specified identifier and item code.
    /// </summary>
    /// <param name="id">The unique identifier of the item to check.</param>
    /// <param name="Itemnumber">The unique item code to verify against the specified item.</param>
    /// <returns>A task that represents the asynchronous operation. The task result is <see langword="true"/> if an item with the
    /// specified identifier has the given code; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(Guid id, int Itemnumber);

    /// <summary>
    /// Determines whether an entity with the specified identifier exists.
    /// </summary>
    /// <param name="id">The unique identifier of the entity to check for existence. Cannot be <see cref="Guid.Empty"/>.</param>
    /// <returns><see langword="true"/> if an entity with the specified identifier exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(Guid id);


    /// <summary>
    /// Takes the item-level MovementFilterModel by full name, because the ItemComponent FilterModel
    /// used by SearchAsync has the same short name.
    /// </summary>
    Task<IEnumerable<MovementOutputModel>> SearchPrepareOrderAsync(Core.Models.ItemComponent.Item.MovementFilterModel model);

    Task<IEnumerable<TResult>> GetPurchaseItemByNameAsync<TResult>(string itemName, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Matches one term against both name and barcode, unlike GetPurchaseItemByNameAsync, which
    /// takes a name only.
    /// </summary>
    Task<IEnumerable<TResult>> GetPurchaseItemByNameOrBarcodeAsync<TResult>(string term, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Asynchronously retrieves a collection of items that match the specified item name, along with their respective
    /// measure units and quantity details.
    /// </summary>
    /// <remarks>This method does not perform any filtering based on case sensitivity. If multiple items match
    /// the search, all are returned. The operation is performed asynchronously and may take longer depending on the
    /// size and complexity of the underlying inventory system.</remarks>
    /// <param name="itemName">The name of the item to search for. Cannot be null or empty.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains an enumerable collection of item
    /// models, each including item details, measure unit information, quantity in stock, and distribution price. If no
    /// matching items are found, the collection will be empty.</returns>
    Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName, ProductSearch productSearch);

    /// <summary>
    /// Searches for items in the repository that match the specified search criteria and returns a paginated result
    /// set.
    /// </summary>
    /// <param name="model">The filter criteria used to search and paginate item results.</param>
    /// <param name="predicate">An optional expression used to further filter the items based on custom conditions.</param>
    /// <returns>A paginated model containing item search results that match the specified search and filter criteria.</returns>
    Task<PaginationModel<IndexModel>> SearchAsync(Core.Models.ItemComponent.FilterModel model, Expression<Func<Item, bool>> predicate = null);

    /// <summary>
    /// Asynchronously retrieves all items from the repository, optionally filtered by a specified predicate.
    /// </summary>
    /// <remarks>This method performs an asynchronous operation and is suitable for scenarios requiring
    /// non-blocking execution. The returned collection reflects the state of the repository at the time of the
    /// call.</remarks>
    /// <param name="predicate">An optional expression used to filter the items to be retrieved. If null, all items are retrieved.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains an enumerable collection of items
    /// that match the specified predicate.</returns>
    Task<IEnumerable<Item>> GetAllItemAsync(Expression<Func<Item, bool>> predicate = null);

    /// <summary>
    /// Retrieves a paginated list of items based on the specified search and filter criteria.
    /// </summary>
    /// <remarks>This method performs an asynchronous operation and should be used in scenarios where
    /// non-blocking execution is required. The returned <c>PaginationModel</c> provides both the filtered items and
    /// metadata such as total count and navigation properties.</remarks>
    /// <param name="model">The filter criteria used to determine which items are included in the results.</param>
    /// <param name="predicate">An optional expression used to further refine the items based on custom conditions.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a <c>PaginationModel</c> that holds
    /// the paginated list of items. If no items match the criteria, the returned model will have an empty item
    /// collection.</returns>
    Task<PaginationModel<IndexModel>> GetPaginateItemAsync(Core.Models.ItemComponent.FilterModel model, Expression<Func<Item, bool>> predicate = null);

    /// <summary>
    /// Retrieves a collection of sales items matching the specified name or barcode, projecting the result using the
    /// provided selector.
    /// </summary>
    /// <typeparam name="TResult">The type of the result to be returned for each matching sales item.</typeparam>
    /// <param name="itemNameOrBarcode">The item name or barcode to search for.</param>
    /// <param name="target">An expression that defines how to transform each <see cref="Item"/> entity into the desired result type.</param>
    /// <returns>A collection of results of type <typeparamref name="TResult"/> that match the specified name or barcode.</returns>
    Task<IEnumerable<TResult>> GetSalesItems<TResult>(string itemNameOrBarcode, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Retrieves a collection of name catalog entries that match the specified search criteria and maps each result
    /// using the provided projection.
    /// </summary>
    /// <remarks>The search compares the name field of each catalog entry to the provided value. Returns an
    /// empty collection if no matches are found. The projection expression defines the output type and content for each
    /// result.</remarks>
    /// <typeparam name="TResult">The type of the result items returned by the projection expression.</typeparam>
    /// <param name="search">The search term used to filter name catalog entries by matching against the entry's name field. Cannot be null.
    /// Comparison is case-sensitive unless the underlying provider specifies otherwise.</param>
    /// <param name="take">The maximum number of matching entries to return. Must be greater than zero.</param>
    /// <param name="target">An expression that defines how to project each matching entity of type Item into the desired result type. Must not
    /// be null.</param>
    /// <returns>A collection of results of type TResult representing the projected name catalog entries that match the search
    /// criteria. The collection is empty if no entries match.</returns>
    Task<IEnumerable<TResult>> GetNameCatalogAsync<TResult>(string search, int take, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Asynchronously retrieves the <see cref="Item"/> entities corresponding to the specified collection of unique identifiers.
    /// </summary>
    /// <param name="ids">The collection of <see cref="Guid"/> values that represent the identifiers of the items to retrieve. Cannot be <c>null</c>
    /// or empty.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a collection of <see cref="Item"/>
    /// objects that match the specified identifiers. The collection may be empty if no matching items are found.</returns>
    Task<IEnumerable<Item>> GetByIdsAsync(IReadOnlyCollection<Guid> ids);

    /// <summary>
    /// Retrieves an item that matches the specified barcode and project its details using the provided selector.
    /// </summary>
    /// <typeparam name="TResult">The type of the result to be returned by the projection expression.</typeparam>
    /// <param name="barcode">The barcode of the item to retrieve.</param>
    /// <param name="target">An expression that defines how to project the <see cref="Item"/> entity into the desired result type,
    /// <typeparamref name="TResult"/>.</param>
    /// <returns>An object of type <typeparamref name="TResult"/> that matches the specified barcode and projection criteria,
    /// or <see langword="null"/> if no matching item is found.</returns>
    Task<TResult> GetItemByBarCodeAsync<TResult>(string barcode, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Non-generic overload returning key/value pairs. The generic overload with an inventoryId and
    /// the one returning MeasureUnitWQuntityModelCostom share this name, so the arguments decide
    /// which one binds.
    /// </summary>
    Task<IEnumerable<KeyValuePair>> GetItemsByBarCodeAsync(string barcode);

    /// <summary>
    /// Asynchronously retrieves an item that matches the specified identifier, name, or barcode.
    /// </summary>
    /// <typeparam name="TResult">The type of result to return for the matched item.</typeparam>
    /// <param name="id">The unique identifier of the item to search for. Specify <see langword="null"/> to search only by name or barcode.</param>
    /// <param name="barcode">The barcode associated with the item to search for. Specify <see langword="null"/> to search only by id or name.</param>
    /// <param name="name">The name of the item to search for. Specify <see langword="null"/> to search only by id or barcode.</param>
    /// <param name="target">An expression that defines how to project the item to the desired result type.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the item that matches the specified
    /// criteria, or <see langword="null"/> if no matching item is found.</returns>
    Task<TResult> GetItemByBarCodeOrItemOrIdNameAsync<TResult>(Guid id, string barcode, string name, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// A single string that may hold either a barcode or an id. The next overload takes the two
    /// separately.
    /// </summary>
    Task<TResult> GetItemByBarcodeOrItemIdAsync<TResult>(string barcodeOrId, Expression<Func<Item, TResult>> target);
    Task<TResult> GetItemByBarcodeOrItemIdAsync<TResult>(Guid id, string barcode, Expression<Func<Item, TResult>> target);
    Task<IEnumerable<TResult>> GetItemsByNameAsync<TResult>(string name, Expression<Func<Item, TResult>> target);
    /// <summary>
    /// Adds inventory scope, which the key/value overload above does not have.
    /// </summary>
    Task<IEnumerable<TResult>> GetItemsByBarCodeAsync<TResult>(string barcode, Guid inventoryId, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Retrieves an item whose formatted name matches the specified search text and returns a projection of the result.
    /// </summary>
    /// <remarks>This method builds the search name using item category, color, material, size, and name.
    /// Ensure all relevant parameters are provided for accurate matching.</remarks>
    /// <typeparam name="TResult">The type of the result returned by the projection expression.</typeparam>
    /// <param name="name">The name search text to match against the generated item name.</param>
    /// <param name="target">An expression that defines how to project the matching <see cref="Item"/> into the desired result type.</param>
    /// <returns>The projected result of type <typeparamref name="TResult"/> if a matching item is found; otherwise, <see langword="null"/>.</returns>
    Task<TResult> GetItemBySameNameAsync<TResult>(string name, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Asynchronously retrieves an item's details based on the specified barcode.
    /// </summary>
    /// <remarks> The barcode format is determined by
    /// the system's barcode reader.</remarks>
    /// <param name="barcode">The barcode of the item to retrieve.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a BarcodeReaderModel object with the
    /// item's information if found; otherwise, null.</returns>
    Task<BarcodeReaderModel> GetItemByBarCodeAsync(string barcode);

    /// <summary>
    /// Asynchronously retrieves an item by its unique identifier.
    /// </summary>
    /// <remarks>The method performs an asynchronous operation and should be awaited to retrieve the
    /// result.</remarks>
    /// <param name="itemId">The unique identifier of the item to retrieve.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains an enumerable collection of item
    /// details for the specified ID, or an empty collection if no item is found.</returns>
    Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetItemByIdAsync(Guid itemId);


    /// <summary>
    /// Asynchronously retrieves an item by its product identifier and returns measure unit quantity information.
    /// </summary>
    /// <param name="itemId">The unique identifier of the item to retrieve product information for.</param>
    /// <returns>An enumerable collection containing the measure unit quantity information for the specified product. Returns an empty collection if no item is found.</returns>
    Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetItemByProductIdAsync(Guid itemId);

    /// <summary>
    /// Retrieves barcode reader information for the item identified by the supplied id.
    /// </summary>
    /// <param name="itemId">The unique identifier of the item.</param>
    /// <returns>The matching <see cref="BarcodeReaderModel"/>, or <see langword="null"/> when not found.</returns>
    Task<BarcodeReaderModel?> GetCatalogItemAsync(Guid itemId);

    /// <summary>
    /// Searches the inventory catalog with pagination.
    /// </summary>
    /// <param name="filter">Paging, name/barcode term and catalog state filters.</param>
    /// <param name="cancellationToken">A token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A paginated collection of catalog items.</returns>
    Task<PaginationModel<CatalogItemModel>> SearchCatalogAsync(CatalogFilterModel filter, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves a page of inventory catalog items for barcode-reader synchronisation, based on the supplied filter.
    /// </summary>
    /// <param name="filter">Paging, modified-since, and quantity-strategy filters.</param>
    /// <param name="cancellationToken">A token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A paginated collection of catalog sync items.</returns>
    Task<PaginationModel<IxdaLor.ERP.Core.Models.Sync.CatalogSyncItemModel>> SyncCatalogAsync(IxdaLor.ERP.Core.Models.Sync.CatalogSyncFilterModel filter, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns compact change-log entries and stock snapshots for a delta stock sync.
    /// </summary>
    /// <param name="filter">Timestamp, paging, and optional item/inventory scope.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    Task<IxdaLor.ERP.Core.Models.Sync.StockDeltaResultModel> GetStockDeltaAsync(IxdaLor.ERP.Core.Models.Sync.StockDeltaFilterModel filter, CancellationToken cancellationToken = default);

    /// <summary>
    /// Asynchronously retrieves a collection of catalog sync item models that match the specified item identifiers.
    /// </summary>
    /// <remarks>The returned list contains only items that are found in the catalog; duplicate identifiers
    /// in the input will yield only one result per unique identifier. The operation is performed asynchronously and
    /// supports cancellation via the provided token.</remarks>
    /// <param name="ids">A read-only collection of unique identifiers for the catalog sync items to retrieve. Cannot be null or empty.</param>
    /// <param name="cancellationToken">A token to monitor for cancellation requests. The operation will be cancelled if requested.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a list of catalog sync item models
    /// corresponding to the specified identifiers. The list will be empty if no matching items are found.</returns>
    Task<List<IxdaLor.ERP.Core.Models.Sync.CatalogSyncItemModel>> SyncCatalogByIdsAsync(
      IReadOnlyCollection<Guid> ids,
      CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches by the origin-number value, not by name or barcode, and projects each match through
    /// the supplied selector.
    /// </summary>
    Task<IEnumerable<TResult>> GetPurchaseOrigenNumber<TResult>(string origenNumber, Expression<Func<Item, TResult>> target);

    /// <summary>
    /// Returns ICollection and accepts cancellation, unlike the older GetPurchaseItem overload that
    /// takes ProductSearch.
    /// </summary>
    Task<ICollection<MeasureUnitWQuntityModelCostom>> GetItemByNameAsync(string itemName, CancellationToken cancellationToken = default);

    /// <summary>
    /// A call with only a string binds here, because the CancellationToken is optional while the
    /// ProductSearch and ItemStatus overloads need a second argument.
    /// </summary>
    Task<ICollection<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieves purchase item rows with optional status filter.
    /// </summary>
    /// <param name="itemName">The text to search on NameEng and Item Barcode.</param>
    /// <param name="itemStatus">Optional status filter. Null returns all statuses.</param>
    Task<ICollection<MeasureUnitWQuntityModelCostom>> GetPurchaseItem(string itemName, Enum.ItemStatus? itemStatus, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns MeasureUnitWQuntityModel, not the Costom model used by the GetPurchaseItem
    /// overloads.
    /// </summary>
    Task<List<MeasureUnitWQuntityModel>> GetPurchaseModelItem(string itemName);

    /// <summary>
    /// Has the same name and arguments as the generic overload without a selector, and returns the
    /// Costom model directly.
    /// </summary>
    Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetItemsByBarCodeAsync(string barcode, Guid inventoryId);

    /// <summary>
    /// Asynchronously retrieves product information for items matching the specified barcode within a given inventory.
    /// </summary>
    /// <remarks>The method considers the configued inventory's setting for displaying items with zero quantity
    /// when determining which items are returned.</remarks>
    /// <param name="barcode">The barcode of the product to search for.</param>
    /// <param name="inventoryId">The unique identifier of the inventory from which to retrieve product information.</param>
    /// <returns>An enumerable collection of MeasureUnitWQuntityModelCostom objects representing the products found for the specified
    /// barcode. Returns an empty collection if no matching products are found,</returns>
    Task<IEnumerable<MeasureUnitWQuntityModelCostom>> GetProductByBarCodeAsync(string barcode, Guid inventoryId);
}
