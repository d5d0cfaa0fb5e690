/*
 * Queries ItemDamage records through EF Core, where one table holds two kinds of document told
 * apart by DamageState: damages and inventory adjustments. Each kind has its own number sequence,
 * so the last-number, next-number and exists checks filter on the state before they look at
 * Number. Lookups by number or id eagerly load the detail lines, and the search and projection
 * methods shape their results inside the query with Select.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ItemDamages;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Models.ItemDamages;
using System.Data;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemDamages
{
    public class ItemDamageRepository : Repository<ItemDamage>, IItemDamageRepository
    {
        private readonly ERPDbContext _context;
        public ItemDamageRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Applies the state and department filters first and then projects with the caller's
        /// expression, so only the selected shape is read; User is included for projections that
        /// read it.
        /// </summary>
        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, System.Linq.Expressions.Expression<Func<ItemDamage, TResult>> target)
        {
            var q = _context.ItemDamages.Include(i=>i.User).AsQueryable();

            // Any state other than Damage falls into the Adjustment branch, so one result never
            // mixes the two kinds.
            if (model.DamageState == DamageState.Damage)
                q = q.Where(i => i.DamageState == DamageState.Damage);
            else
                q = q.Where(i => i.DamageState == DamageState.Adjustment);

            // A null or empty department list means no department filter; when a list is given,
            // records with no DepartmentId are left out.
            if (model.DepartmentIds is not null && model.DepartmentIds.Count > 0)
            {
                var ids = model.DepartmentIds.ToList();
                q = q.Where(i => i.DepartmentId.HasValue && ids.Contains(i.DepartmentId.Value));
            }

            return await q.Select(target).ToListAsync();
        }

        /// <summary>
        /// Counts first because Max over a non-nullable column throws on an empty set; with no
        /// damages the result is 0.
        /// </summary>
        public async Task<int> GetLastItemDamageNumberAsync()
        {
            if (await _context.ItemDamages.Where(i => i.DamageState == DamageState.Damage).CountAsync() > 0)
                return await _context.ItemDamages.Where(i => i.DamageState == DamageState.Damage).MaxAsync(i => i.Number);
            return await Task.FromResult(0);
        }

        /// <summary>
        /// Matches on Number alone across both damages and adjustments, and returns the first match
        /// with its details, or null.
        /// </summary>
        public async Task<ItemDamage> GetByNumberAsync(int number)
        {
            return await _context.ItemDamages.Include(d => d.ItemDamageDetails).FirstOrDefaultAsync(i => i.Number == number);
        }

        public async Task<ItemDamage> GetInventoryAdjustmentByNumberAsync(int number)
        {
            return await _context.ItemDamages.Include(d => d.ItemDamageDetails).FirstOrDefaultAsync(i => i.Number == number && i.DamageState == DamageState.Adjustment);
        }

        public async Task<ItemDamage> FindWithDetailsByIdAsync(Guid id) 
        {
            return await _context.ItemDamages.Include(d => d.ItemDamageDetails).FirstOrDefaultAsync(i => i.Id == id);
        }

        public async Task<int> GetLastInventoryAdjustmentNumberAsync()
        {
            if (await _context.ItemDamages.Where(i => i.DamageState == DamageState.Adjustment).CountAsync() > 0)
                return await _context.ItemDamages.Where(i => i.DamageState == DamageState.Adjustment).MaxAsync(i => i.Number);
            return await Task.FromResult(0);
        }

        /// <summary>
        /// Casting Number to int? lets Max return null on an empty set instead of throwing, in one
        /// query: no adjustments gives 1, and a highest number of 7 gives 8.
        /// </summary>
        public async Task<int> GetNextInventoryAdjustmentNumberAsync()
        {
            var max = await _context.ItemDamages
                .Where(i => i.DamageState == DamageState.Adjustment)
                .MaxAsync(i => (int?)i.Number);
            return (max ?? 0) + 1;
        }

        public async Task<int> GetNextItemDamageNumberAsync()
        {
            var max = await _context.ItemDamages
            .Where(i => i.DamageState == DamageState.Damage)
            .MaxAsync(i => (int?)i.Number);

            return (max ?? 0) + 1;
        }

        public async Task<IEnumerable<ItemDamageDetail>> GetItemDamageDetailsById(Guid id)
        {
            return await _context.ItemDamageDetails
                .Include(i=>i.Item)
                .ThenInclude(item =>item.ItemMeasureUnits)
                .ThenInclude(imu =>imu.MeasureUnit)
                .Include(i=>i.Inventory)
                .Where(i=>i.ItemDamageId==id)
                .ToListAsync();
        }

        /// <summary>
        /// Builds the read model inside the query by flattening each detail's inventory and item
        /// names and the user's name, so no entities are tracked; it returns null if no record has
        /// the number, whatever its state.
        /// </summary>
        public async Task<ExtendOutputModel> GetItemDamageWithDetailsByNumber(int number)
        {
            return await _context.ItemDamages
                .Where(i => i.Number == number)
                .Select(i=> new ExtendOutputModel 
                {
                    Date= i.Date,
                    Number=i.Number,
                    Id=i.Id,
                    ItemDamageDetils= i.ItemDamageDetails.Select(d => new Core.Models.ItemDamageDetils.OutputModel 
                    {
                        InventoryName=d.Inventory.Name,
                        ItemName=d.Item.Name,
                        SizingBoxQuantity=d.SizingBoxQuantity,
                        SizingPieceQuantity=d.SizingPieceQuantity
                    }).ToList(),
                    Note=i.Note,
                    TotalPrice=i.TotalPrice,
                    UserName=i.User.Name
                })
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Checks damages only, so an adjustment with the same number does not count.
        /// </summary>
        public Task<bool> IsDamageExistAsync(int number)
        {
            return _context.ItemDamages.Where(i => i.DamageState == DamageState.Damage).AnyAsync(i => i.Number == number);
        }

        public Task<bool> IsAdjustmentExistAsync(int number)
        {
            return _context.ItemDamages.Where(i => i.DamageState == DamageState.Adjustment).AnyAsync(i => i.Number == number);
        }
    }
}
