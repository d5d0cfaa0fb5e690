/*
 * Reads inventories through EF Core for listing, lookup, search and uniqueness checks, building on
 * the generic Repository base and its context. Most queries project rows into caller-supplied
 * shapes or Id/Name KeyValuePair lists inside the database query. A fixed GUID compared against
 * department ids is treated like no department filter at all. Methods named across branches call
 * IgnoreQueryFilters, so they also return rows that the context's global filters would hide.
 */
using System.Linq.Expressions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;
public class InventoryRepository : Repository<Inventory>, IInventoryRipository
{
    private readonly ERPDbContext _context;
    public InventoryRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// The department filter applies only when the id is non-null, not Guid.Empty and not the fixed
    /// GUID; otherwise every inventory is projected through target.
    /// </summary>
    public async Task<List<TResult>> GetAllAsync<TResult>(Guid? departmentId, Expression<Func<Inventory, TResult>> target)
    {
        if (departmentId != null && departmentId != Guid.Empty
            && departmentId != Guid.Parse("0dc0551c-96f4-434e-956c-08d86ef29811"))
        {
            return await _context.Inventories.Where(i => i.DepartmentId == departmentId).Select(target).ToListAsync();
        }
        return await _context.Inventories.Select(target).ToListAsync();
    }

    public async Task<ICollection<KeyValuePair>>
        GetAllByDepartmentIdAsync(Guid? departmentId)
    {
        // Unlike GetAllAsync, Guid.Empty is not excluded here, so an empty id filters to
        // inventories whose DepartmentId is empty.
        if (departmentId != null && departmentId != Guid.Parse("0dc0551c-96f4-434e-956c-08d86ef29811"))
        {
            return await _context.Inventories.Where(i => i.DepartmentId == departmentId).Select(c => new KeyValuePair
            {
                Key = c.Id,
                Value = c.Name
            }).ToListAsync();
        }
        return await _context.Inventories.Select(c => new KeyValuePair
        {
            Key = c.Id,
            Value = c.Name
        }).ToListAsync();
    }
    public async Task<ICollection<KeyValuePair>> GetByDepartmentAcrossBranchesAsync(Guid departmentId)
    {
        return await _context.Inventories
            .IgnoreQueryFilters()
            .Where(i => i.DepartmentId == departmentId)
            .Select(c => new KeyValuePair { Key = c.Id, Value = c.Name })
            .ToListAsync();
    }

    public override async Task<Inventory?> FindAsync(Guid id, bool includeRelated = false)
    {
        // Without includeRelated the base lookup is used; otherwise Department is eagerly loaded.
        if (!includeRelated) return await base.FindAsync(id);

        return await _context.Inventories
            .Include(i => i.Department)
            .FirstOrDefaultAsync(i => i.Id == id);
    }
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Inventory, TResult>> target, Expression<Func<Inventory, bool>> predicate)
    {
        // The caller's predicate and name ordering come first, then the optional name and
        // department filters narrow the query before projection.
        var resulte = _context.Inventories.Where(predicate).OrderBy(i => i.Name).AsQueryable();
        if (!string.IsNullOrEmpty(model.Name))
        {
            // Lowering both sides gives a case-insensitive substring match.
            resulte = resulte.Where(i => i.Name.ToLower().Contains(model.Name.ToLower()));
        }
        if (model.DepartmentId != null && model.DepartmentId != Guid.Parse("0dc0551c-96f4-434e-956c-08d86ef29811"))
        {
            resulte = resulte.Where(i => i.DepartmentId == model.DepartmentId);
        }
        return await resulte.Select(target).ToListAsync();
    }
    public async Task<List<KeyValuePair>> GetAsync(string name)
    {
        return await _context.Inventories.Where(g => g.Name.ToLower().Contains(name.ToLower())).Select(g => new KeyValuePair { Key = g.Id, Value = g.Name })
            .ToListAsync();
    }

    public async Task<Inventory> GetDefaultInventoryAsync()
    {
        // When no inventory is flagged default, null is returned despite the non-nullable
        // signature, so callers must check it.
        return await _context.Inventories.Where(i => i.IsDefault == true).FirstOrDefaultAsync() ?? null!;
    }

    public async Task<Inventory?> FindAcrossBranchesAsync(Guid id)
    {
        return await _context.Inventories.IgnoreQueryFilters().FirstOrDefaultAsync(i => i.Id == id);
    }

    public async Task<Inventory?> FindFirstByDepartmentAsync(Guid departmentId)
    {
        // Because query filters are bypassed, deleted rows are excluded explicitly; ordering by
        // IsDefault descending picks the default inventory first when the department has one.
        return await _context.Inventories.IgnoreQueryFilters()
            .Where(i => i.DepartmentId == departmentId && !i.IsDeleted)
            .OrderByDescending(i => i.IsDefault)
            .FirstOrDefaultAsync();
    }

    public async Task<bool> IsExistAsync(string name)
    {
        return await _context.Inventories.AnyAsync(i => i.Name.ToLower() == name.ToLower());
    }

    public async Task<bool> IsExistAsync(Guid id, string name)
    {
        // Excluding the given id lets an inventory keep its own name when edited without counting
        // as a duplicate.
        return await _context.Inventories.AnyAsync(i => i.Name.ToLower() == name.ToLower() && i.Id != id);
    }

    /// <summary>
    /// True when any detail row references this inventory.
    /// </summary>
    public async Task<bool> HasItemAsync(Guid id)
    {
        return await _context.InventoryDetails.AnyAsync(i => i.InventoryId == id);
    }

    /// <summary>
    /// True when any purchase invoice references this inventory.
    /// </summary>
    public async Task<bool> IsInvokInPurchaseAsync(Guid id)
    {
        return await _context.PurchaseInvoices.AnyAsync(p => p.InventoryId == id);
    }


}
