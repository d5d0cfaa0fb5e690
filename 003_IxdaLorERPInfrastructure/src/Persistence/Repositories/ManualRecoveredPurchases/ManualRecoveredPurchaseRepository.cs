/*
 * Reads manual recovered purchases through EF Core. It hands out the next document number, loads
 * one purchase with its related entities, and runs filtered searches. It also projects a
 * purchase's details through caller-supplied selectors.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManualRecoveredPurchases
{
	public class ManualRecoveredPurchaseRepository : Repository<ManualRecoveredPurchase>, IManualRecoveredPurchaseRepository
	{
		private readonly ERPDbContext _context;

		public ManualRecoveredPurchaseRepository(ERPDbContext context) : base(context)
		{
			_context = context;
		}

		/// <summary>
		/// Returns one more than the highest Number, for example 7 gives 8, or 1 when the table is
		/// empty; the AnyAsync check comes first because MaxAsync over an empty non-nullable int
		/// sequence throws.
		/// </summary>
		public async Task<int> GetMaxNumber()
		{
			bool any = await _context.ManualRecoveredPurchases.AnyAsync();
			if (any)
				return await _context.ManualRecoveredPurchases.MaxAsync(m => m.Number) + 1;

			return await Task.FromResult(1);
		}

		public async Task<ManualRecoveredPurchase?> GetWithDetailsAsync(Guid id)
		{
			return await _context.ManualRecoveredPurchases
				.Where(m => m.Id == id)
				.Include(m => m.Details)
					.ThenInclude(d => d.ItemMeasureUnit)
						.ThenInclude(im => im.Item)
				.Include(m => m.TargetAccount)
				.Include(m => m.PaymentAccount)
				.Include(m => m.Inventory)
				.FirstOrDefaultAsync();
		}

		/// <summary>
		/// Details is included twice so that a second ThenInclude path can load each detail's
		/// locations and their inventory detail alongside the item data.
		/// </summary>
		public async Task<ManualRecoveredPurchase?> GetWithDetailsAndBatchesAsync(Guid id)
		{
			return await _context.ManualRecoveredPurchases
				 .Where(m => m.Id == id)
				 .Include(m => m.Details)
					 .ThenInclude(d => d.ItemMeasureUnit)
						 .ThenInclude(im => im.Item)
				 .Include(m => m.Details)
					 .ThenInclude(d => d.Locations)
						 .ThenInclude(l => l.InventoryDetail)
				 .Include(m => m.TargetAccount)
				 .Include(m => m.PaymentAccount)
				 .Include(m => m.Inventory)
				 .FirstOrDefaultAsync();
		}

		/// <summary>
		/// Results are newest first. A Number of 0 filters by the date range on calendar dates,
		/// inclusive at both ends; a positive Number ignores the dates and matches exactly; a
		/// negative Number applies neither filter.
		/// </summary>
		public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<ManualRecoveredPurchase, TResult>> target)
		{
			var query = _context.ManualRecoveredPurchases
				.AsNoTracking()
				.OrderByDescending(m => m.Date)
				.AsQueryable();

			if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
			{
				List<Guid> ids = model.DepartmentIds.ToList();
				// When a department list is given, purchases with no department are excluded.
				query = query.Where(m => m.DepartmentId.HasValue && ids.Contains(m.DepartmentId.Value));
			}

			if (model.Number == 0)
			{
				query = query.Where(m => m.Date.Date >= model.StartDate.Date && m.Date.Date <= model.EndDate.Date);
			}

			if (model.Number > 0)
			{
				query = query.Where(m => m.Number == model.Number);
			}

			return await query.Select(target).ToListAsync();
		}

		/// <summary>
		/// Flattens the matching purchase's details and projects each through target; an unknown id
		/// yields an empty list.
		/// </summary>
		public async Task<IEnumerable<TResult>> GetDetailsAsync<TResult>(Guid manualRecoveredPurchaseId, Expression<Func<ManualRecoveredPurchaseDetail, TResult>> target)
		{
			return await _context.ManualRecoveredPurchases
				.AsNoTracking()
				.Where(m => m.Id == manualRecoveredPurchaseId)
				.SelectMany(m => m.Details)
				.Select(target)
				.ToListAsync();
		}

		public async Task<bool> IsNumberExistAsync(int number)
		{
			return await _context.ManualRecoveredPurchases.AnyAsync(m => m.Number == number);
		}
	}
}
