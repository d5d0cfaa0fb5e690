/*
 * Pages through inventory detail rows whose InventoryTypeId is 2, newest first, optionally
 * narrowed to one accounting account. Each row is shaped into a custom adjustment model with a
 * Jalali date string. The total is counted on the filtered query before paging.
 */
using IxdaLor.ERP.Application.IRepositories.InventoryDetails;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.InventoryDetails;

public partial class InventoryDetailRepository(ERPDbContext context) : Repository<InventoryDetail>(context), IInventoryDetailRepository
{

    #region ---- Private Variables ----
    private readonly ERPDbContext _context = context;
    #endregion

    #region ------ Custom Adjustments ------
    public async Task<PaginationModel<CustomAdjustmentModelV3>> CustomAdjustmentSearchAsync(CustomAdjustmentSearchFilterModelV3 model)
    {
        var skip = (model.CurrentPage - 1) * model.PageSize;

        // Ordering by Id after Date keeps rows that share a date in a fixed order, so consecutive
        // pages neither overlap nor drop rows.
        var inventoryDetails = _context.InventoryDetails.AsNoTracking().Where(inudet => inudet.InventoryTypeId == 2).OrderByDescending(inudet => inudet.Date).ThenByDescending(invdet => invdet.Id).AsQueryable();

        #region --- مدیریت فیلترها ---

        // An AccountId of 0 applies no account filter.
        if (model.AccountId != 0)
        {
            inventoryDetails = inventoryDetails.Where(inudet => inudet.AccountingAccountId == model.AccountId);
        }

        #endregion

        int total = await inventoryDetails.CountAsync();
        // Skip and Take run before the projection, so only this page's rows are shaped, with Date
        // formatted through ToShamsi into JalaliDate and Id returned as a string.
        var result = await inventoryDetails.Skip(skip).Take(model.PageSize).Select(select => new CustomAdjustmentModelV3
        {
            Id = select.Id.ToString(),
            JalaliDate = select.Date.ToShamsi(true, false),
            DocNumber = (int)select.OperationNumber.Value,
            Value = (long)select.TheoreticalDepartmentCount,
            Description = select.Description!
        }).ToListAsync();


        return new PaginationModel<CustomAdjustmentModelV3>
        {
            Data = result,
            Total = total,
            CurrentPage = model.CurrentPage,
            PageSize = model.PageSize
        };
    }
    #endregion
}
