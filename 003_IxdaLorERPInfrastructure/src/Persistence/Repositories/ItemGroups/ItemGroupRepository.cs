/*
 * Item group repository that extends the generic base with related loading and case-insensitive
 * name checks.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ItemGroups;
using IxdaLor.ERP.Core.Entities.ItemGroups;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemGroups
{
    public class ItemGroupRepository : Repository<ItemGroup>, IItemGroupRepository
    {
        private readonly ERPDbContext _context;
        public ItemGroupRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Without includeRelated it defers to the base lookup; with it, ItemGroupItems are loaded
        /// too, and null comes back for an unknown id.
        /// </summary>
        public override Task<ItemGroup> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
                return base.FindAsync(id, includeRelated);
            return _context.ItemGroups.Include(a => a.ItemGroupItems).Where(a => a.Id == id).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Lowercases both sides, so "Tools" and "tools" count as the same name.
        /// </summary>
        public Task<bool> IsExistAsync(string name)
        {
            return _context.ItemGroups.AnyAsync(g=>g.Name.ToLower()==name.ToLower());
        }

        /// <summary>
        /// Skips the group with this id, so a group being renamed doesn't clash with its own name.
        /// </summary>
        public Task<bool> IsExistAsync(Guid id, string name)
        {
            return _context.ItemGroups.AnyAsync(g => g.Name.ToLower() == name.ToLower() && g.Id != id);
        }

        public Task<bool> HasItemAsync(Guid id)
        {
            return null;
        }
    }
}
