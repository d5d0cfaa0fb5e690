/*
 * Builds the first page of data for the item list screen. After the ViewItem permission check, it
 * makes four awaited repository calls in turn on the same unit of work: paged items, child
 * categories, measure units and fast menus. It combines their results into one PreloadModel.
 */
using IxdaLor.ERP.Core.Entities.FastMenus;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.FastMenus;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Application.Handlers.Item.Queries.Index;

public class IndexItemQueryHandler : IQueryHandler<IndexItemQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public IndexItemQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<PreloadModel>> Handle(IndexItemQuery request, CancellationToken cancellationToken)
    {

        if (!_currentUser.HasPermission(EnumPermission.ViewItem))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        // A default FilterModel is passed, so paging and filtering take whatever defaults that
        // model has; AsItem.IgnoreDeleted is passed as the second argument.
        var paginatedItems = await _unitOfWork.Item.GetPaginateItemAsync(
                new FilterModel()
                , AsItem.IgnoreDeleted);

        var firstCategory = await _unitOfWork.Category.GetChildCategoryAsync();
        var measureUnits = await _unitOfWork.MeasureUnit.GetAllAsync<KeyValuePair>(AsMeasureUnit.KeyValuePair);

        var fastMenus = await _unitOfWork.FastMenu.GetAllAsync<KeyValuePair>(AsFastMenu.KeyValuePair);

        // Items holds only the rows of the returned page, while Total is the count the paged query
        // reports, so the two can differ.
        return Response.Success<PreloadModel>(new()
        {
            Items = paginatedItems.Data.ToList(),
            MeagureUnits = measureUnits,
            FirstCategorys = firstCategory.ToListKeyPair(),
            Total = paginatedItems.Total,
            FastMenu = fastMenus
        });
    }
}
