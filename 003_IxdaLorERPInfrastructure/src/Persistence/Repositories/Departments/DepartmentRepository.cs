using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Constant.IRepositories.Departments;
using IxdaLor.ERP.Core.Domains.Departments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Departments
{
    /// <summary>
    /// Numbers encode the tree in two-character segments: "01" is a root, "0103" its third child. A
    /// prefix match finds a whole subtree, and length picks the depth.
    /// </summary>
    public class DepartmentRepository : Repository<Department>, IDepartmentRepository
    {
        private readonly ERPDbContext _context;

        public DepartmentRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// A department counts as in use if it has any inventory or any user.
        /// </summary>
        public Task<bool> HasItemAsync(Guid id)
            => _context.Departments
                  .Where(m => m.Id == id)
                  .AnyAsync(m => m.Inventories.Any() || m.Users.Any());

        /// <summary>
        /// Query filters are ignored so accounts hidden by a global filter still count as using the
        /// department.
        /// </summary>
        public Task<bool> HasAccountsAsync(Guid departmentId)
            => _context.Accounts.IgnoreQueryFilters()
                                .AnyAsync(a => a.DepartmentId == departmentId);

        /// <summary>
        /// With excludeId the department being edited is skipped, so saving the current main
        /// department as main again is allowed.
        /// </summary>
        public Task<bool> AnyMainExistsAsync(Guid? excludeId = null)
        {
            if (!excludeId.HasValue)
                return _context.Departments.AnyAsync(d => d.IsMain);

            return _context.Departments
                           .AnyAsync(d => d.IsMain && d.Id != excludeId.Value);
        }

        // ── Tree support ─────────────────────────────────────────────────────

        /// <summary>
        /// Returns the IDs of departments whose Number starts with the given prefix.
        /// </summary>
        public async Task<IReadOnlyList<Guid>> GetByNumberPrefixAsync(string numberPrefix)
            => await _context.Departments
                             .Where(d => d.Number.StartsWith(numberPrefix))
                             .Select(d => d.Id)
                             .ToListAsync();

        /// <summary>
        /// Returns the highest existing number at the next depth level under
        /// <paramref name="parentNumber"/>.
        /// For root children (parentNumber == ""): matches two-character numbers only.
        /// For deeper levels: matches prefix + exactly one more two-char segment.
        /// </summary>
        public Task<string?> GetLastChildNumberAsync(string parentNumber)
            => _context.Departments
                       .Where(d => d.Number.StartsWith(parentNumber)
                                && d.Number.Length == parentNumber.Length + 2)
                       .OrderByDescending(d => d.Number)
                       .Select(d => d.Number)
                       .FirstOrDefaultAsync();

        /// <summary>
        /// Exact-match lookup by Number.
        /// </summary>
        public Task<Department?> GetByNumberAsync(string number)
            => _context.Departments
                       .FirstOrDefaultAsync(d => d.Number == number);

        /// <summary>
        /// Checks whether any department exists at a deeper level under the given number.
        /// </summary>
        public Task<bool> HasChildrenAsync(string number)
            => _context.Departments
                       .AnyAsync(d => d.Number.StartsWith(number) && d.Number.Length > number.Length);

        /// <summary>
        /// Exact comparison, so case sensitivity follows the database collation; excludeId skips
        /// the department being renamed.
        /// </summary>
        public Task<bool> IsNameTakenAsync(string name, Guid? excludeId = null)
        {
            if (!excludeId.HasValue)
                return _context.Departments.AnyAsync(d => d.Name == name);

            return _context.Departments
                           .AnyAsync(d => d.Name == name && d.Id != excludeId.Value);
        }
    }
}
