/*
 * Runs queries on OrigenNumber rows through the EF Core context: case-insensitive exact-name
 * checks, a case-insensitive name search, and a check for linked items. Generic CRUD comes from
 * the base repository.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.OrigenNumbers;
using IxdaLor.ERP.Core.Entities.OrigenNumbers;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.OrigenNumbers
{
    public class OrigenNumberRepository : Repository<OrigenNumber>, IOrigenNumberRepository
    {
        private readonly ERPDbContext _context;

        public OrigenNumberRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }



        public Task<bool> IsExistAsync(string name)
            => _context.OrigenNumbers.AnyAsync(g => g.Name.ToLower() == name.ToLower());

        public async Task<IEnumerable<OrigenNumber>> GetAsync(string name)
            => await _context.OrigenNumbers.Where(g => g.Name.ToLower().Contains(name.ToLower())).ToListAsync();

        /// <summary>
        /// Leaves out the row with this id, so saving a record under its current name is not
        /// reported as a duplicate.
        /// </summary>
        public Task<bool> IsExistAsync(Guid id, string name)
            => _context.OrigenNumbers.AnyAsync(g => g.Name.ToLower() == name.ToLower() && g.Id != id);

        /// <summary>
        /// Returns false both when no row has this id and when the row has no items.
        /// </summary>
        public Task<bool> HasItemAsync(Guid id)
            => _context.OrigenNumbers.Where(m => m.Id == id).AnyAsync(m => m.Items.Any());
    }
}
