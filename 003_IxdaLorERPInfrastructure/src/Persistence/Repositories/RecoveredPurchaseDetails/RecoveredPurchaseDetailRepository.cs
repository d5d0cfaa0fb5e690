/*
 * Loads the lines of one recovered purchase, matched by RecoveredPurchaseId, with each line's
 * measure unit and item included through ItemMeasureUnit.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Infrastructure.Persistence;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.RecoveredPurchaseDetails
{
    public class RecoveredPurchaseDetailRepository : Repository<RecoveredPurchaseDetail>, IRecoveredPurchaseDetailRepository
    {
        /// <summary>
        /// The same instance as the base repository's context.
        /// </summary>
        private readonly ERPDbContext _context;
        public RecoveredPurchaseDetailRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// ToListAsync runs the query once; an id with no lines yields an empty list rather than
        /// null.
        /// </summary>
        public async Task<IEnumerable<RecoveredPurchaseDetail>> GetRecoveredPurchaseDetailsById(Guid id)
        {
            return await _context.RecoveredPurchaseDetails
                .Include(p => p.ItemMeasureUnit)
                .ThenInclude(im => im.MeasureUnit)
                .Include(p => p.ItemMeasureUnit)
                .ThenInclude(im => im.Item)
                .Where(m => m.RecoveredPurchaseId == id)
                .ToListAsync();
        }
    }
}
