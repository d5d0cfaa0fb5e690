using IxdaLor.ERP.Core.Entities.Lockers;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Defines repository operations for locker entities.
/// </summary>
public interface ILockerRepository : IRepository<Locker>
{
    /// <summary>
    /// Checks whether a locker with the specified name exists.
    /// </summary>
    /// <param name="name">The name to check for existence.</param>
    /// <returns>True if the name exists; otherwise, false.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Checks whether a locker with the specified name exists excluding a specific ID.
    /// </summary>
    /// <param name="id">The ID to exclude from the check.</param>
    /// <param name="name">The name to check for existence.</param>
    /// <returns>True if the name exists for another locker; otherwise, false.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Checks whether a locker has items assigned.
    /// </summary>
    /// <param name="id">The locker ID to check.</param>
    /// <returns>True if the locker has items; otherwise, false.</returns>
    Task<bool> HasItemAsync(Guid id);


    /// <summary>
    /// Searches for lockers matching the specified name prefix.
    /// </summary>
    /// <param name="name">The name prefix to search for.</param>
    /// <returns>A list of lockers that match the search criteria.</returns>
    Task<IEnumerable<Locker>> GetAsync(string name);
}
