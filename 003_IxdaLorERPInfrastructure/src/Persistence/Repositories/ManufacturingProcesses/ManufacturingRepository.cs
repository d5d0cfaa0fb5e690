/*
 * Reads manufacturing processes from the database context for the application's repository
 * interface. FindAsync either defers to the base repository or loads one process with its whole
 * graph. The number helpers and the two existence checks support numbering processes, and
 * SearchAsync builds a filtered, ordered query and projects each match into a caller-chosen shape.
 * Apart from FindAsync and GetNextProcessNumberAsync, every query skips soft-deleted rows.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ManufacturingProcesses;
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManufacturingProcesses
{
    public class ManufacturingRepository : Repository<Manufacturing>, IManufacturingRepository
    {
        private readonly ERPDbContext _context;
        public ManufacturingRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        public override async Task<Manufacturing?> FindAsync(Guid id, bool includeRelated = false)
        {
            // Without related data, the base repository's own lookup is used unchanged.
            if (!includeRelated)
            {
                return await base.FindAsync(id, includeRelated);
            }

            // Each Include(p => p.ProcessDetails) chain loads one path, so the root is repeated to
            // load sibling branches of the same collection. No IsDeleted filter applies here, and
            // an unknown id yields null.
            return await _context.Manufacturings
                .Where(p=>p.Id== id)
                .Include(p => p.User)
                .Include(p=> p.Inventory)
                .Include(p => p.ProcessDetails)
                    .ThenInclude(d => d.ItemMeasureUnit)
                        .ThenInclude(imu => imu.Item)
                .Include(p => p.ProcessDetails)
                    .ThenInclude(d => d.ItemMeasureUnit)
                        .ThenInclude(imu => imu.MeasureUnit)
                .Include(p => p.ProcessDetails)
                    .ThenInclude(d => d.RawMaterialLocations)
                        .ThenInclude(l => l.InventoryDetail)
                .Include(p => p.ProcessDetails)
                    .ThenInclude(d => d.InventoryDetails)
                .Include(p => p.ManufacturingExpenses)
                .ThenInclude(e=>e.Expense)
                .Include(p => p.ManufacturingExpenses)
                .ThenInclude(e => e.PaymentAccount)
                .Include(p => p.ManufacturingExpenses)
                .ThenInclude(e => e.TargetAccount)
                .FirstOrDefaultAsync();
        }
        public async Task<int> GetLastProcessNumberAsync()
        {
            // Soft-deleted processes are ignored, and the nullable cast turns an empty set into 0
            // rather than an exception.
            return await _context.Manufacturings.Where(p => !p.IsDeleted).MaxAsync(p => (int?)p.Number) ?? 0;
        }
        public async Task<int> GetNextProcessNumberAsync()
        {
            // Deleted rows still count, so if numbers 1 to 5 exist and 5 is deleted, the last
            // number is 4 but the next is 6. An empty table gives 1.
            return (await _context.Manufacturings.MaxAsync(i => (int?)i.Number) ?? 0) + 1;
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Manufacturing, TResult>> target)
        {
            // Soft-deleted rows are excluded, and results are ordered by newest date first, then
            // by higher number on the same date.
            var query = _context.Manufacturings
            .Include(p => p.User)
            .ThenInclude(u=>u.Department)
            .Include(p => p.Inventory)
            .Include(p => p.ProcessDetails)
            .Where(p=>!p.IsDeleted)
            .OrderByDescending(p => p.Date)
            .ThenByDescending(p => p.Number)
            .AsQueryable();

            // Each filter below is optional and narrows the query with AND. An empty department
            // list counts as no filter.
            if (model.DepartmentIds != null && model.DepartmentIds.Count>0)
            {
                var ids = model.DepartmentIds.ToList();
                // When departments are given, processes whose inventory has no department are
                // dropped.
                query = query.Where(p => p.Inventory.DepartmentId != null && ids.Contains(p.Inventory.DepartmentId.Value));
            }
            if (model.InventoryId != null)
            {
                query = query.Where(p => p.InventoryId == model.InventoryId.Value);
            }
            if (model.UserId != null)
            {
                query = query.Where(p => p.UserId == model.UserId.Value);
            }
            if (model.DateFrom != null)
            {
                // Both date bounds compare calendar days only and are inclusive, so a DateFrom of
                // the 3rd at 15:00 still matches a process at 08:00 that day.
                query = query.Where(p => p.Date.Date >= model.DateFrom.Value.Date);
            }
            if (model.DateTo != null)
            {
                query = query.Where(p => p.Date.Date <= model.DateTo.Value.Date);
            }
            if(model.Status != null)
            {
                 query = query.Where(p => p.Status == model.Status.Value);
            }
           if (model.Number != null)
            {
                query = query.Where(p => p.Number == model.Number.Value);
            }
        
             // The projection is applied after every filter and the full result is loaded at once,
             // with no paging.
             return await query.Select(target).ToListAsync();
        }
        public async Task<bool> IsExistAsync(int number)
        {
            return await _context.Manufacturings.AnyAsync(p => p.Number == number && !p.IsDeleted);
        }
        public async Task<bool> IsExistAsync(Guid id,int number)
        {
            // The process with the given id is left out, so it can keep its own number without
            // counting as a clash.
            return await _context.Manufacturings.AnyAsync(p => p.Id != id && p.Number == number && !p.IsDeleted);
        }
    }
}
