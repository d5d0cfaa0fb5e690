/*
 * Queries ships through Entity Framework Core and skips soft-deleted rows in each of its own
 * queries. The search can narrow results by a term matched against name, number, owner name or
 * reference number, and returns projected models sorted by name. Two name checks report
 * duplicates, and one of them ignores a given id.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Ships;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public class ShipRepository : Repository<Ship>, IShipRepository
{
    private readonly ERPDbContext _context;

    public ShipRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    public async Task<IEnumerable<OutputModel>> SearchAsync(string? searchTerm = null, CancellationToken cancellationToken = default)
    {
        // Soft-deleted ships are removed first, and any search term then narrows this same query.
        var query = _context.Ships.Where(s => !s.IsDeleted);

        // A null, empty or whitespace-only term returns every ship that is not deleted.
        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            // The nullable columns are null-checked, so a ship matches when any one of the four
            // fields contains the term.
            query = query.Where(s =>
                s.Name.Contains(searchTerm) ||
                (s.Number != null && s.Number.Contains(searchTerm)) ||
                (s.OwnerName != null && s.OwnerName.Contains(searchTerm)) ||
                (s.ReferenceNumber != null && s.ReferenceNumber.Contains(searchTerm)));
        }

        return await query
            .OrderBy(s => s.Name)
            .Select(AsShip.Model)
            .ToListAsync(cancellationToken);
    }

    public async Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default)
    {
        return await _context.Ships.AnyAsync(s => !s.IsDeleted && s.Name == name, cancellationToken);
    }

    public async Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default)
    {
        // The ship with this id is excluded, so an update can keep its own name while a name used
        // by another non-deleted ship still counts as taken.
        return await _context.Ships.AnyAsync(s => !s.IsDeleted && s.Id != id && s.Name == name, cancellationToken);
    }
}
