using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Provides an abstraction for repository operations related to item measure units, including querying, validation,
/// and retrieval of measure unit information for items.
/// </summary>
/// <remarks>The <see cref="IItemMeasureUnitRepository"/> interface defines methods for managing and accessing
/// measure unit data associated with items. It extends the base <see cref="IRepository{T}"/> interface, inheriting
/// common repository functionality such as querying, checking existence, adding, removing, and transaction management.
/// Implementations of this interface should ensure that the persistence store is updated immediately when possible, and
/// that all changes during an operation are tracked and persisted as needed.</remarks>
public interface IItemMeasureUnitRepository : IRepository<ItemMeasureUnit>
{
    /// <summary>
    /// Asynchronously retrieves the measure unit information for a specified item.
    /// </summary>
    /// <remarks>This method performs an asynchronous operation and is suitable for scenarios where immediate
    /// retrieval of measure unit details is required.</remarks>
    /// <param name="itemId">The unique identifier of the item for which the measure unit is being requested.</param>
    /// <returns>A collection of <see cref="KeyValuePair"/> objects representing the measure units for the
    /// specified item.</returns>
    Task<IEnumerable<KeyValuePair>> GetItemMeasureUnit(Guid itemId);

    /// <summary>
    /// Determines whether an item with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the item to check for existence.</param>
    /// <returns><see langword="true"/> if an item with the specified name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Returns full entities by item id. GetItemMeasureUnitByItemIdAsync returns projected
    /// MeasureUnitModel rows for the same key.
    /// </summary>
    Task<IEnumerable<ItemMeasureUnit>> GetItemMeasureUnitsByItemId(Guid itemId);
    /// <summary>
    /// The unit id comes first and the item id second. Both are Guids, so swapped arguments still
    /// compile and simply find nothing.
    /// </summary>
    Task<ItemMeasureUnit> GetItemMeasureUnitByMeasureUnitIdItemId(Guid measureUnitId, Guid itemId);

    Task<PricesItemMeasuerUnits> GetPricesMeasureUnitsByItemId(Guid itemId);
    /// <summary>
    /// Returned as an int count, so fractional box sizes cannot be represented through this call.
    /// </summary>
    Task<int> GetBoxSizeQuantityAsync(Guid itemId);

    Task<IEnumerable<MeasureUnitModel>> GetItemMeasureUnitByItemIdAsync(Guid itemId);
    /// <summary>
    /// Keyed by item id only, so it returns the barcodes of all of the item's units together.
    /// </summary>
    Task<IEnumerable<ItemMeasureUnitBarcodsModel>> GetBarcodsByItemIdAsync(Guid itemId);
}
