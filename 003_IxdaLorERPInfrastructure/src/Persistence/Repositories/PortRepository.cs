/*
 * Searches ports and checks whether a port name exists, treating ports flagged IsDeleted as
 * absent. Search filters and sorts before projecting through AsPort.Model.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Ports;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public class PortRepository : Repository<Port>, IPortRepository
{
	private readonly ERPDbContext _context;

	public PortRepository(ERPDbContext context) : base(context)
	{
		_context = context;
	}

	public async Task<IEnumerable<OutputModel>> SearchAsync(string? searchTerm = null, CancellationToken cancellationToken = default)
	{
		var query = _context.Ports.Where(p => !p.IsDeleted);

		// A null, empty or whitespace term skips filtering; otherwise a port matches if Name or a
		// non-null EnglishName contains the term.
		if (!string.IsNullOrWhiteSpace(searchTerm))
		{
			query = query.Where(p => p.Name.Contains(searchTerm) || 
			                         (p.EnglishName != null && p.EnglishName.Contains(searchTerm)));
		}

		return await query
			.OrderBy(p => p.Name)
			.Select(AsPort.Model)
			.ToListAsync(cancellationToken);
	}

	public async Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default)
	{
		return await _context.Ports.AnyAsync(p => !p.IsDeleted && p.Name == name, cancellationToken);
	}

	/// <summary>
	/// Leaving out id lets a port keep its own name when it is renamed; Name is compared with ==,
	/// without lowercasing.
	/// </summary>
	public async Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default)
	{
		return await _context.Ports.AnyAsync(p => !p.IsDeleted && p.Id != id && p.Name == name, cancellationToken);
	}
}
