using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

internal class MeasureUnitRepository(ERPDbContext context) : Repository<MeasureUnit>(context), IMeasureUnitRepository
{
    #region Private Fields

    /// <summary>
    /// Database context for ERP system
    /// </summary>
    private readonly ERPDbContext _context = context;

    #endregion

    #region Public Methods

    /// <summary>
    /// Checks if a measure unit with the specified name exists asynchronously.
    /// </summary>
    /// <param name="name">The name of the measure unit to check.</param>
    /// <returns>True if a measure unit with the specified name exists; otherwise, false.</returns>
    public Task<bool> IsExistAsync(string name) =>
        _context.MeasureUnits.AnyAsync(g => g.Name.ToLower() == name.ToLower());

    /// <summary>
    /// Checks if a measure unit with the specified name exists asynchronously.
    /// </summary>
    /// <param name="name">The name of the measure unit to check.</param>
    /// <param name="id">The id of the measure unit to check.</param>
    /// <returns>True if a measure unit with the specified name exists; otherwise, false.</returns>
    public Task<bool> IsExistAsync(Guid id, string name) =>
        _context.MeasureUnits.AnyAsync(g => g.Name.ToLower() == name.ToLower() && g.Id != id);

    /// <summary>
    /// Checks if a measure unit has associated items asynchronously.
    /// </summary>
    /// <param name="id">The id of the measure unit to check.</param>
    /// <returns>True if the measure unit has associated items; otherwise, false.</returns>
    public Task<bool> HasItemAsync(Guid id) => _context.MeasureUnits
        .Include(m => m.ItemMeasureUnits)
        .Where(m => m.Id == id)
        .AnyAsync(m => m.ItemMeasureUnits.Any());

    #endregion
}
