/*
 * Fetches the permissions whose names appear in a given list.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class PermissionRepository : Repository<Permission>, IPermissionRepository
    {
        private ERPDbContext _context;

        public PermissionRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Names must match exactly, and names with no permission are skipped, so the result can be
        /// shorter than the list.
        /// </summary>
        public Task<List<Permission>> SearechByNamesAsync(List<string> permissions)
        {
            return _context.Permissions
                .Where(p => permissions.Any(n => p.Name == n))
                .ToListAsync();
        }
    }
}
