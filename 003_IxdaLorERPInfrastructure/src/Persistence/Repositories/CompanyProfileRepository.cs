/*
 * Reads company profiles through the EF Core context, and every query skips soft-deleted rows.
 * SearchAsync builds one query step by step, orders it by Name and projects it to OutputModel. The
 * IsExistAsync overloads test whether a name is taken. The second overload ignores the row with
 * the given id, so a record is not counted as clashing with its own name.
 */
using Microsoft.EntityFrameworkCore;

using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.CompanyProfiles;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.CompanyProfiles;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class CompanyProfileRepository : Repository<CompanyProfile>,
        ICompanyProfileRepository
    {
        private readonly ERPDbContext _context;

        public CompanyProfileRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<IEnumerable<OutputModel>> SearchAsync(string? searchTerm = null, CancellationToken cancellationToken = default)
        {
            var query = _context.CompanyProfiles.Where(c => !c.IsDeleted);

            // A null, empty or whitespace-only term skips the filter and returns every non-deleted
            // profile. EnglishName is null-checked before Contains because it may be absent.
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                query = query.Where(c =>
                    c.Name.Contains(searchTerm) ||
                    (c.EnglishName != null && c.EnglishName.Contains(searchTerm)));
            }

            return await query.OrderBy(c => c.Name)
                .Select(AsCompanyProfile.Model)
                .ToListAsync(cancellationToken);
        }

        public async Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default)
        {
            return await _context.CompanyProfiles.AnyAsync(c => !c.IsDeleted &&
            c.Name == name, cancellationToken);
        }

        public async Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default)
        {
            return await _context.CompanyProfiles.AnyAsync(c => !c.IsDeleted &&
            c.Id != id && c.Name == name, cancellationToken);
        }
    }
}
