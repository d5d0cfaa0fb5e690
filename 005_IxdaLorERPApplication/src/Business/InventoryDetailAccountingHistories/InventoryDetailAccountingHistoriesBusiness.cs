/*
 * Serves paged lists of inventory detail accounting histories. Both entry points first check the
 * ViewInventoryDetailAccountingHistoriesIndex permission through InventoryValidation and, if it
 * fails, return that validation's own response. Otherwise they pass a filter to the unit of work's
 * repository search and wrap the page in a success response.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.Inventory;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business.InventoryDetailAccountingHistories;

public class InventoryDetailAccountingHistoriesBusiness : Business
{
    /// <summary>
    /// The same validation instance guards both methods, and its Response is what a failed check
    /// returns.
    /// </summary>
    private readonly InventoryValidation _validation;

    public InventoryDetailAccountingHistoriesBusiness(
        ApplicationParameters parameters) : base(parameters)
    {
        _validation = new InventoryValidation(parameters);
    }

    /// <summary>
    /// Index
    /// </summary>
    public async Task<Response<PaginationModel<OutputModel>>> IndexAsync()
    {
        if (! await _validation.IsCorrectAsync(EnumPermission.ViewInventoryDetailAccountingHistoriesIndex))
            return _validation.Response;

        // Index behaves like Search given a new FilterModel, so only that model's default paging
        // and criteria apply.
        return Response.Success(await UnitOfWork.InventoryDetailAccountingHistories.SearchAsync(new FilterModel()));
    }

    /// <summary>
    /// Search
    /// </summary>
    /// <param name="model"></param>
    public async Task<Response<PaginationModel<OutputModel>>> SearchAsync(FilterModel model)
    {
        if (!await _validation.IsCorrectAsync(EnumPermission.ViewInventoryDetailAccountingHistoriesIndex))
            return _validation.Response;

        return Response.Success(await UnitOfWork.InventoryDetailAccountingHistories.SearchAsync(model));
    }
} 
