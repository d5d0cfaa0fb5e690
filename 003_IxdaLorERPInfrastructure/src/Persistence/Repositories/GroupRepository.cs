/*
 * Loads and checks groups in ERPDbContext. FindAsync uses the base lookup unless related data is
 * requested, in which case it loads the group with its permission links and users. The two name
 * checks compare names case-insensitively through ToLower, count only non-deleted groups, and one
 * overload ignores a given id. HasUsresAsync reports whether a non-deleted group has any user not
 * flagged IsDelete.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class GroupRepository : Repository<Group>, IGroupRepository
    {
        private readonly ERPDbContext _context;

        public GroupRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public override async Task<Group> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
                return await base.FindAsync(id, includeRelated);

            // Loads each group-permission link together with its Permission, plus the users; a
            // missing or soft-deleted group gives null from FirstOrDefaultAsync.
            return await _context.Groups
                .Include(g => g.Permissions).ThenInclude(g => g.Permission)
                .Include(g => g.Users)
                .Where(g => g.Id == id && !g.IsDeleted)
                .FirstOrDefaultAsync();
        }

        public Task<bool> IsExistAsync(string name) =>
            _context.Groups.AnyAsync(g =>
                !g.IsDeleted && g.Name.ToLower() == name.ToLower());

        /// <summary>
        /// Leaving out the group's own id means a group keeping its current name is not reported as
        /// a duplicate of itself.
        /// </summary>
        public Task<bool> IsExistAsync(Guid id, string name) =>
            _context.Groups.AnyAsync(g =>
                !g.IsDeleted && g.Name.ToLower() == name.ToLower() && g.Id != id);

        public Task<bool> HasUsresAsync(Guid id) =>
            _context.Groups
            .Where(g => g.Id == id && !g.IsDeleted)
            .AnyAsync(g => g.Users.Count(u => !u.IsDelete) > 0);
    }
}
