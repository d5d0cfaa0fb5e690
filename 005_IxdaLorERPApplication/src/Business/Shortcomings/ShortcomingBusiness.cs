/*
 * Manages daily shortcoming lists: each public method first checks a permission through the shared
 * ShortcomingValidation and returns its Response when the check fails, otherwise it reads or
 * writes through UnitOfWork. Creation either merges requested item names into the shortcoming
 * returned by GetShortcomingByDateAsync or builds a new one dated today. Either path adds a user
 * log entry and commits both with a single CompleteAsync call. Reads wrap their results in
 * Response.Success.
 */
using IxdaLor.ERP.Core.Entities.ShortcomingDetails;
using IxdaLor.ERP.Core.Entities.Shortcomings;
using IxdaLor.ERP.Application.Validations.Shortcomings;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Shortcomings;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions.Shortcomings;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Business.Shortcomings;

public class ShortcomingBusiness : IxdaLor.ERP.Application.Business.Business
{
    /// <summary>
    /// Holds the Response of the last failed permission check, so the methods read it only right
    /// after IsCorrectAsync returns false.
    /// </summary>
    private readonly ShortcomingValidation _validation;
    private readonly Guid _userId;

    public ShortcomingBusiness(ApplicationParameters parameters) : base(parameters)
    {
        _validation = new ShortcomingValidation(parameters);
        _userId = parameters.CurrentUser.Id;
    }

    public async Task<Response<PaginationModel<OutputModel>>> IndexAsync(FilterModel model)
    {

        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewShortcoming))
        {
            return _validation.Response;
        }

        var shortcomings = await UnitOfWork.Shortcomings.SearchAsync(model);
        return Response.Success(shortcomings);
    }

    /// <summary>
    /// Behaves like the filtered overload, but searches with a fresh FilterModel and so uses that
    /// model's default filter values.
    /// </summary>
    public async Task<Response<PaginationModel<OutputModel>>> IndexAsync()
    {

        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewShortcoming))
        {
            return _validation.Response;
        }

        var shortcomings = await UnitOfWork.Shortcomings.SearchAsync(new FilterModel());
        return Response.Success(shortcomings);
    }

    /// <summary>
    /// Requires AddShortcoming, not ViewShortcoming, and returns purchase item names looked up by
    /// the given text through AsItem.StringNameModel.
    /// </summary>
    public async Task<Response<List<string>>> FilterItemAsync(string itemSeacrchValue)
    {

        if (!await _validation.IsCorrectAsync(Core.EnumPermission.AddShortcoming))
        {
            return _validation.Response;
        }

        var items = (await UnitOfWork.Item.GetPurchaseItemByNameAsync(itemSeacrchValue, AsItem.StringNameModel)).ToList();
        return Response.Success(items);
    }

    public async Task<Response<OutputModel>> CreateAsync(InputModel model)
    {

        if (!await _validation.IsCorrectAsync(Core.EnumPermission.AddShortcoming))
        {
            return _validation.Response;
        }

        // A non-null result selects the merge path below; null selects building a new shortcoming.
        Shortcoming? _shortcoming = await UnitOfWork.Shortcomings.GetShortcomingByDateAsync();

        List<ShortcomingDetail> _shortcomingDetails = new();
        var _date = DateTime.Now.Date;
        if (_shortcoming != null)
        {
            foreach (var item in model.ShortcomingDetails)
            {
                // Skips names already present, and this includes names added earlier in the same
                // loop. Example: existing {A, B} with input {B, C, C} ends as {A, B, C}.
                if (!_shortcoming.ShortcomingDetails.Any(i => i.ItemName == item))
                {
                    _shortcoming.ShortcomingDetails.Add(new ShortcomingDetail(item));
                }
            }

            // No AddAsync is called on this path. The existing shortcoming is only modified, and
            // CompleteAsync commits the added details together with the log.
            await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, Core.Models.Enums.UserLogs.LogProcessType.Add, string.Format(Messages.InsertMessageName, "النواقص اليومية", _shortcoming.Date.ToString())));
            await UnitOfWork.CompleteAsync();

            return Response.SuccessCreate(_shortcoming.ToModel());
        }

        // Unlike the merge path, this loop does not check for repeats, so a name sent twice
        // becomes two details.
        foreach (var item in model.ShortcomingDetails)
        {
            _shortcomingDetails.Add(new ShortcomingDetail(item));
        }

        // Dated with the local date at midnight, taken from DateTime.Now.Date above.
        Shortcoming Shortcoming = new(_date, _shortcomingDetails);
        
        
        await UnitOfWork.Shortcomings.AddAsync(Shortcoming);


        await UnitOfWork.UserLogs.AddAsync(new UserLog(_userId, Core.Models.Enums.UserLogs.LogProcessType.Add, string.Format(Messages.InsertMessageName, "النواقص اليومية", Shortcoming.Date.ToString())));
        await UnitOfWork.CompleteAsync();

        return Response.SuccessCreate(Shortcoming.ToModel());

    }

    public async Task<Response<OutputModel>> FindAsync(Guid id)
    {
        if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewShortcoming))
        {
            return _validation.Response;
        }

        var Shortcoming = (await UnitOfWork.Shortcomings.FindAsync(id, true));

        if (Shortcoming == null)
            return Response.Fail(ResponseState.NotFound, Messages.Shortcomingnotfound);

        return Response.Success(Shortcoming!.ToModel());
    }
  /// <summary>
  /// Requires ViewItemCostColumns. A null result from the repository becomes NotFound with the
  /// FastMenunotfound message.
  /// </summary>
  public async Task<Response<List<ItemWithSupplierModel>>> GetItemsShortcomingId(Guid id)
  {
    if (!await _validation.IsCorrectAsync(Core.EnumPermission.ViewItemCostColumns))
    {
      return _validation.Response;
    }

    var items = await UnitOfWork.Shortcomings.GetItemsByShortcomingId(id);

    if (items == null)
      return Response.Fail(ResponseState.NotFound, Messages.FastMenunotfound);

    return Response.Success(items);
  }
}
