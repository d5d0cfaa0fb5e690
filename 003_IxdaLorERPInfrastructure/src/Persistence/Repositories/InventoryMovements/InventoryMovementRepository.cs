/*
 * Provides inventory-movement data access over the shared EF Core context: movement-number
 * lookups, filtered searches projected into caller-chosen shapes, and existence checks by number.
 * Numbers come from the current maximum in the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.IRepositories.InventoryMovements;
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Models.InventoryMovements;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryMovements
{
    public class InventoryMovementRepository : Repository<InventoryMovement>, IInventoryMovementRepository
    {
        private readonly ERPDbContext _context;

        public InventoryMovementRepository(ERPDbContext context)
            : base(context)
        {
            _context = context;
        }

        public async Task<int> GetLastInventoryMovementNumberAsync()
        {
            // Guarding with a count keeps MaxAsync off an empty set, which it cannot reduce; an
            // empty table yields 0.
            if (await _context.InventoryMovemens.CountAsync() > 0)
                return await _context.InventoryMovemens.MaxAsync(i => i.Number);

            return await Task.FromResult(0);
        }
        public async Task<int> GetNextInventoryMovementNumberAsync()
        {
            // Casting to int? lets an empty table give null instead of failing: empty gives 0 + 1
            // = 1, and a highest number of 7 gives 8.
            var result = await _context.InventoryMovemens.MaxAsync(i => (int?)i.Number);

            return result.GetValueOrDefault() + 1;
        }
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, System.Linq.Expressions.Expression<Func<InventoryMovement, TResult>> target)
        {
            var result = _context.InventoryMovemens.Include(i => i.User).AsQueryable();

            // Date bounds apply only when no movement number is given (Number 0); a positive
            // number overrides them.
            if (model.DateFrom != null && model.Number == 0 && model.Number == 0)
            {
                result = result.Where(i => i.Date >= model.DateFrom);
            }

            if (model.DateTo != null && model.Number == 0 && model.Number == 0)
            {
                result = result.Where(i => i.Date <= model.DateTo);
            }

            if (model.Number > 0)
            {
                result = result.Where(i => i.Number == model.Number);
            }
            // The projection runs inside the database query, and User is available to it through
            // the Include.
            return await result.Select(target).ToListAsync();
        }
        public Task<bool> IsExistAsync(int number)
        {
            return _context.InventoryMovemens.AnyAsync(i => i.Number == number);
        }
    }
}
