/*
 * Answers an item listing request. After a view-permission check, it runs a filtered search
 * through the item repository with AsItem.IgnoreDeleted and wraps the matching rows and the total
 * in a PreloadModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Handlers.Item.Queries.GetItems;
public record GetItemsQuery(FilterModel Filter) : IQuery<PreloadModel>;

public class GetItemsQueryHandler : IQueryHandler<GetItemsQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetItemsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<PreloadModel>> Handle(GetItemsQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(Core.EnumPermission.ViewItem))
        {
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
        }
        // Total is copied from the search result, not derived from the number of rows in Data.
        var items = await _unitOfWork.Item.SearchAsync(request.Filter, AsItem.IgnoreDeleted);
        // ToList materializes Data, so the returned model holds a concrete list rather than a
        // deferred sequence.
        return Response.Success(new PreloadModel
        {
            Items = items.Data.ToList(),
            Total = items.Total
        });
    }
}
