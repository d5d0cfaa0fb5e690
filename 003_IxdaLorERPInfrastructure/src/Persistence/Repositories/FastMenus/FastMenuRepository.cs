/*
 * Queries fast menus: it lists only menus holding at least one item, shaped by a projection the
 * caller supplies, checks menu names for uniqueness without regard to case, and tells whether a
 * given menu has items.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.FastMenus;
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Models.FastMenus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.FastMenus
{
    public class FastMenuRepository : Repository<FastMenu>, IFastMenuRepository
    {
        private readonly ERPDbContext _context;

        public FastMenuRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<List<OutputModel>> GetFastMenuHasItemsAsync(
          Expression<Func<FastMenu, OutputModel>> target)
        {
            return await _context.FastMenus.Where(fm => fm.FastMenuItems.Count > 0).Select(target).ToListAsync();
        }

        public Task<bool> IsExistAsync(string name)
          => _context.FastMenus.AnyAsync(g => g.Name.ToLower() == name.ToLower());

        /// <summary>
        /// Excludes the menu being edited, so renaming it to its own name passes.
        /// </summary>
        public Task<bool> IsExistAsync(Guid id, string name)
          => _context.FastMenus.AnyAsync(g => g.Name.ToLower() == name.ToLower() && g.Id != id);

        public Task<bool> HasItemAsync(Guid id)
        {
            // Returns false both for a menu with no items and for an id that matches no menu.
            return _context.FastMenus.AnyAsync(fm => fm.Id == id && fm.FastMenuItems.Count > 0);
        }
    }
}
