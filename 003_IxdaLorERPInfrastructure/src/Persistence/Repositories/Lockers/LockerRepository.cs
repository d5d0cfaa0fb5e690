/*
 * Checks and searches lockers through EF Core, comparing names case-insensitively by lowering both
 * sides inside the query. The id overload of IsExistAsync skips the locker with that id, so a
 * renamed locker is not counted as its own duplicate. HasItemAsync reports whether a locker has
 * any items.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.Lockers;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Lockers
{
	/// <summary>
	/// Implements <see cref="ILockerRepository"/> using <see cref="ERPDbContext"/>.
	/// </summary>
	internal class LockerRepository : Repository<Locker>, ILockerRepository
	{
		private readonly ERPDbContext _context;

		public LockerRepository(ERPDbContext context) : base(context)
		{
			_context = context;
		}

		public Task<bool> IsExistAsync(string name)
		{
			return _context.Lockers.AnyAsync(g => g.Name.ToLower() == name.ToLower());
		}

		public async Task<IEnumerable<Locker>> GetAsync(string name)
		{
			return await _context.Lockers
				.Where(g => g.Name.ToLower().Contains(name.ToLower()))
				.ToListAsync();
		}

		public Task<bool> IsExistAsync(Guid id, string name)
		{
			return _context.Lockers.AnyAsync(g => g.Name.ToLower() == name.ToLower() && g.Id != id);
		}

		public Task<bool> HasItemAsync(Guid id)
		{
			// An unknown id leaves nothing for AnyAsync to test, so the result is false.
			return _context.Lockers.Where(m => m.Id == id)
				.AnyAsync(m => m.Items.Any());
		}
	}
}
