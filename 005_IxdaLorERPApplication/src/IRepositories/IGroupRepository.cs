using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Defines persistence operations for <see cref="Group"/> aggregates.
/// </summary>
public interface IGroupRepository : IRepository<Group>
{
    /// <summary>
    /// Checks asynchronously whether a group with the specified name exists.
    /// </summary>
    /// <param name="name">The name of the group to check.</param>
    /// <returns>
    /// <c>true</c> if a group with the specified name exists; otherwise, <c>false</c>.
    /// </returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Checks asynchronously whether a group with the specified name exists, excluding the one with the given identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the group to exclude from the check.</param>
    /// <param name="name">The name of the group to check.</param>
    /// <returns>
    /// <c>true</c> if another group with the specified name exists; otherwise, <c>false</c>.
    /// </returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Checks asynchronously whether a group has associated users.
    /// </summary>
    /// <param name="id">The unique identifier of the group to check.</param>
    /// <returns>
    /// <c>true</c> if the group has users; otherwise, <c>false</c>.
    /// </returns>
    Task<bool> HasUsresAsync(Guid id);
}
