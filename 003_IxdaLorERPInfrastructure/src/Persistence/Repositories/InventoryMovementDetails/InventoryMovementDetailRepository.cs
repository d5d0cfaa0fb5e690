/*
 * Reads the detail lines of inventory movements through the shared EF Core context, with generic
 * data access inherited from the base repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.IRepositories.InventoryMovementDetails;
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryMovementDetails
{
    public class InventoryMovementDetailRepository : Repository<InventoryMovementDetail>, IInventoryMovementDetailRepository
    {
        private ERPDbContext _context;

        public InventoryMovementDetailRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public async Task<IEnumerable<InventoryMovementDetail>> GetInventoryMovementDetailsById(Guid id)
        {
            // Filters on the parent movement's id, not the detail's own id, so it returns every
            // line of that movement; Item is loaded eagerly with each line.
            return await _context.InventoryMovementDetails.Include(i => i.Item).Where(i => i.InventoryMovementId == id).ToListAsync();
        }
    }
}
