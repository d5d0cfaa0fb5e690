using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories;

/// <summary>
/// Defines repository operations for measure unit entities.
/// </summary>
public interface IMeasureUnitRepository : IRepository<MeasureUnit>
{
    /// <summary>
    /// Checks whether a measure unit with the specified name exists.
    /// </summary>
    /// <param name="name">The name to check for existence.</param>
    /// <returns>True if the name exists; otherwise, false.</returns>
    Task<bool> IsExistAsync(string name);

    /// <summary>
    /// Checks whether a measure unit with the specified name exists excluding a specific ID.
    /// </summary>
    /// <param name="id">The ID to exclude from the check.</param>
    /// <param name="name">The name to check for existence.</param>
    /// <returns>True if the name exists for another measure unit; otherwise, false.</returns>
    Task<bool> IsExistAsync(Guid id, string name);

    /// <summary>
    /// Checks whether a measure unit has items assigned.
    /// </summary>
    /// <param name="id">The measure unit ID to check.</param>
    /// <returns>True if the measure unit has items; otherwise, false.</returns>
    Task<bool> HasItemAsync(Guid id);
}
