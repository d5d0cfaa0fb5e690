using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Models.Enums.InventoryDetails;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails;

public partial class InventoryDetailRepository : Repository<InventoryDetail>, IInventoryDetailRepository
{
    /// <summary>
    /// Hard ceiling on the number of candidate InventoryDetailIds that the
    /// simple search path may forward as a SQL IN(...) list. SQL Server caps
    /// IN(...) at ~32k specifiers and a LIKE-OR cross-join would hit the
    /// Polish-Notation parser cap much earlier, so the simple-search path
    /// applies this cap to both paths and paginates in memory. Advanced-search
    /// expressions are unaffected.
    /// </summary>
    private const int SearchDecompositionIdCap = 500;

    private readonly ERPDbContext _context;
    public InventoryDetailRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }


    public override async Task<InventoryDetail> FindAsync(Guid id, bool includeRelated = false)
    {
        // Without includeRelated no navigations are loaded, so callers must not read Item or
        // PurchaseInvoicedetail from the result.
        if (!includeRelated)
            return await base.FindAsync(id);

        // The purchase invoice chain is included once per leaf because each Include path loads a
        // single branch.
        return await _context.InventoryDetails
            .Where(u => u.Id == id)
            .Include(i => i.Item)
            .Include(i => i.PurchaseInvoicedetail).ThenInclude(i => i.PurchaseInvoice).ThenInclude(i => i.TargetAccount)
            .Include(i => i.PurchaseInvoicedetail).ThenInclude(i => i.PurchaseInvoice).ThenInclude(i => i.PaymentAccount)
            .Include(i => i.PurchaseInvoicedetail).ThenInclude(i => i.PurchaseInvoice).ThenInclude(i => i.User)
            .Include(i => i.PurchaseInvoicedetail).ThenInclude(i => i.ItemMeasureUnit).ThenInclude(i=>i.Item).ThenInclude(i=>i.ItemMeasureUnits).ThenInclude(i=>i.MeasureUnit)
            .FirstOrDefaultAsync();
    }


    public async Task<decimal> GetUnrealizedIntercompanyProfitAsync(Guid? departmentId = null)
    {
        // Stock bought from another branch keeps the seller's cost in OriginalCostBasis; the
        // margin still on hand, (PurchasePrice - OriginalCostBasis) * AvailableQuantity, is not
        // realized yet. Rows of every branch are read, narrowed to one department when given.
        var query = _context.InventoryDetails.IgnoreQueryFilters()
            .Where(d => d.AvailableQuantity > 0 && d.OriginalCostBasis != null);
        if (departmentId.HasValue)
            query = query.Where(d => d.Inventory.DepartmentId == departmentId.Value);
        return await query.SumAsync(d => (d.PurchasePrice - d.OriginalCostBasis!.Value) * d.AvailableQuantity);
    }



    public async Task<IEnumerable<InventoryDetail>> GetByItemId(Guid inventoryId, Guid itemId)
    {
        // Always excludes expired lots; callers needing expired stock must use
        // GetByItemIdForConsumption directly.
        return await GetByItemIdForConsumption(inventoryId, itemId, includeExpired: false);
    }



    /// <summary>
    /// Consumption-path variant of GetByItemId. FIFO allocators MUST call this
    /// method, not the legacy overload, because the legacy filter
    /// (ItemExpiryDate == null OR > Now.Date) silently excludes *every* expired
    /// lot — which would cause "Insufficient approved stock" rejections during
    /// applicable-window consumptions even when matching unexpired lots exist
    /// in the same inventory.
    /// </summary>
    /// <param name="includeExpired">
    /// When true, expired lots are returned as well. Callers should set this to
    /// true only when the consumption is NOT bound by the product's
    /// ApplicableDays window (i.e., expired stock is still legitimately
    /// consumable, e.g. post-retirement write-off).
    /// </param>
    public async Task<IEnumerable<InventoryDetail>> GetByItemIdForConsumption(
        Guid inventoryId, Guid itemId, bool includeExpired = false)
    {
        // Lots in other states are never returned; among unexpired or all lots, order decides
        // which lot a caller takes from first.
        return await _context.InventoryDetails
            .Where(i => i.InventoryId == inventoryId
                     && i.ItemId == itemId
                     && i.State == ItemState.Available
                     && (includeExpired
                         || i.ItemExpiryDate == null
                         || i.ItemExpiryDate.Value.Date > DateTime.Now.Date))
            .Include(i => i.PurchaseInvoicedetail).ThenInclude(p => p.PurchaseInvoice)
            .Include(i => i.ManufacturingDetail).ThenInclude(m => m.Manufacturing)
            .Include(i => i.InventoryMovementDetail).ThenInclude(mv => mv.InventoryMovement)
            .Include(i => i.ItemDamageDetail).ThenInclude(dd => dd.ItemDamage)
            .OrderByDescending(i => i.ItemExpiryDate.HasValue)   // dated lots first
            .ThenBy(i => i.ItemExpiryDate)                       // oldest expiry first
            .ToListAsync();
    }

    /// <summary>
    /// Spans every inventory and ignores expiry; only the approved state and item are filtered.
    /// </summary>
    public async Task<IEnumerable<InventoryDetail>> GetByItemIdWithoutExpireDate(Guid itemId)
    {
        return await _context.InventoryDetails
            .Where(i => i.ItemId == itemId &&
                        i.State == ItemState.Available)
            .Include(i => i.PurchaseInvoicedetail).ThenInclude(p => p.PurchaseInvoice)
            .Include(i => i.ManufacturingDetail).ThenInclude(m => m.Manufacturing)
            .Include(i => i.InventoryMovementDetail).ThenInclude(mv => mv.InventoryMovement)
            .Include(i => i.ItemDamageDetail).ThenInclude(dd => dd.ItemDamage)
            .OrderByDescending(i => i.ItemExpiryDate.HasValue)  // dated lots first
            .ThenBy(i => i.ItemExpiryDate)                       // then earliest expiry
            .ToListAsync();
    }
    public async Task<IEnumerable<InventoryDetail>> GetInventoryDetailsById(Guid id, Guid itemId)
    {
        // Only lots created from a purchase invoice line match; lots from manufacturing or
        // movements have no PurchaseInvoicedetail and are skipped.
        return await _context.InventoryDetails
            .Include(p => p.PurchaseInvoicedetail)
            .Where(m => m.PurchaseInvoicedetail != null && m.PurchaseInvoicedetail.PurchaseInvoiceId == id && m.ItemId == itemId)
            .ToListAsync();
    }
    /// <summary>
    /// Returns the first match, or null; a second row with the same pair would go unnoticed.
    /// </summary>
    public async Task<InventoryDetail?> GetInventoryDetails(Guid inventoryId, Guid PurchaseInvoicedetailId)
    {
        return await _context.InventoryDetails
            .Where(i => i.InventoryId == inventoryId && i.PurchaseInvoicedetailId == PurchaseInvoicedetailId).FirstOrDefaultAsync(); 
    }

    /// <summary>
    /// Gets inventory details, optionally filtered by internal inventory ID and/or additional predicate.
    /// If inventoryId is null or empty, it will not filter by inventory ID.
    /// </summary>
    public async Task<IEnumerable<InventoryDetail>> GetInventoryDetailsByInventoryId(
        Guid? inventoryId,
        Expression<Func<InventoryDetail, bool>>? predicate = null)
    {
        var query = _context.InventoryDetails
            .Include(i => i.Item).ThenInclude(i => i.ItemMeasureUnits).ThenInclude(i=>i.BarcodesV2)
            .Include(i => i.PurchaseInvoicedetail)
            .Include(i => i.Inventory)
            .Where(predicate ?? (i => true))
            .AsQueryable();

        // Guid.Empty is treated like null, so passing it returns lots from every inventory.
        if (inventoryId is not null && inventoryId != Guid.Empty)
        {
            query = query.Where(i => i.Inventory.Id == inventoryId);
        }

        return await query.ToListAsync();
    }


}
