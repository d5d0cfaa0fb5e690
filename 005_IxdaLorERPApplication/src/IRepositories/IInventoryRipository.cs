using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Defines the contract for repository operations related to inventory entities.
/// </summary>
/// <remarks>The <c>IInventoryRipository</c> interface provides methods for managing and querying inventory data,
/// including filtering, retrieving, and checking the existence of inventory entries. It extends the base <see
/// cref="IRepository{T}"/> interface, which provides additional functionality for repository operations.</remarks>
public interface IInventoryRipository : IRepository<Inventory>
{
    /// <summary>
    /// Executes an asynchronous search operation based on the specified model and returns a filtered and projected
    /// collection of results.
    /// </summary>
    /// <remarks>The returned collection is immediate and does not support deferred execution. Ensure all
    /// necessary filtering is applied to avoid unintended large result sets.</remarks>
    /// <typeparam name="TResult">The type of elements in the result collection.</typeparam>
    /// <param name="model">The filter criteria used to narrow down the search results. Must not be null.</param>
    /// <param name="target">An expression to project the entities into the desired result type of <typeparamref name="TResult"/>.</param>
    /// <param name="predicate">An expression to further filter the entities before projection.</param>
    /// <returns>An <see cref="IEnumerable{TResult}"/> containing the search results that match the specified model and
    /// predicate.  The collection will be empty if no entities match the criteria.</returns>
    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Inventory, TResult>> target, Expression<Func<Inventory, bool>> predicate);


    /// <summary>
    /// Declared non-nullable, unlike FindAcrossBranchesAsync and FindFirstByDepartmentAsync, which
    /// declare Inventory? for the not-found case.
    /// </summary>
    Task<Inventory> GetDefaultInventoryAsync();

    /// <summary>
    /// Determines whether an item with the specified name exists in the repository.
    /// </summary>
    /// <param name="name">The name of the item to check for existence.</param>
    /// <returns><see langword="true"/> if an item with the specified name exists; otherwise, <see langword="false"/>.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Determines whether an item with the specified name and identifier exists.
    /// </summary>
    /// <param name="id">The unique identifier of the item to check for existence.</param>
    /// <param name="name">The name of the item to check for existence.</param>
    /// <returns><see langword="true"/> if an item with the specified name and identifier exists; otherwise, <see
    /// langword="false"/>.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Determines whether the specified entity contains any items.
    /// </summary>
    /// <param name="id">The unique identifier of the entity to check for items.</param>
    /// <returns><see langword="true"/> if the entity contains one or more items; otherwise, <see langword="false"/>.</returns>
    Task<bool> HasItemAsync(Guid id);

    /// <summary>
    /// Takes the inventory id and answers yes or no, like HasItemAsync, so it can be checked before
    /// an inventory is changed or removed.
    /// </summary>
    Task<bool> IsInvokInPurchaseAsync(Guid id);

    /// <summary>
    /// Returns a concrete List of key/value pairs. The department lookups below return ICollection
    /// instead, so callers that need indexing should use this one.
    /// </summary>
    Task<List<KeyValuePair>> GetAsync(string name);

    /// <summary>
    /// Gets all inventories matching the optional department filter as a pagination-friendly key/value list.
    /// </summary>
    Task<ICollection<KeyValuePair>> GetAllByDepartmentIdAsync(Guid? departmentId);

    /// <summary>
    /// Gets all inventories that belong to the specified department, across every branch (including
    /// branch-independent inventories). Used by the department-permission cache so a department-scoped user
    /// passes the inventory guard whichever branch they are currently invoking under. Returns key/value pairs
    /// so it can back a ready-to-use cached list.
    /// </summary>
    Task<ICollection<KeyValuePair>> GetByDepartmentAcrossBranchesAsync(Guid departmentId);

    /// <summary>
    /// Gets all inventories, optionally filtered by department, projected as the supplied type.
    /// </summary>
    Task<List<TResult>> GetAllAsync<TResult>(Guid? departmentId, Expression<Func<Inventory, TResult>> target);

    /// <summary>
    /// Finds a non-deleted inventory by its identifier across all branches (including
    /// branch-independent inventories that belong to no branch), scoping by department only.
    /// Use this for authorization checks where the inventory may live outside the caller's
    /// current branch invocation.
    /// </summary>
    /// <param name="id">The inventory identifier.</param>
    /// <returns>The inventory, or <c>null</c> when not found or deleted.</returns>
    Task<Inventory?> FindAcrossBranchesAsync(Guid id);

    /// <summary>
    /// Finds the first non-deleted inventory belonging to the specified department, applying only the
    /// department tenant filter. Used to derive a default inventory for flows (such as returns) that do not
    /// target a specific one. Returns <c>null</c> when the department has no inventory.
    /// </summary>
    Task<Inventory?> FindFirstByDepartmentAsync(Guid departmentId);
}
