/*
 * Searches items by name within one inventory and returns the matches as a success response;
 * unlike the other handlers here, it checks no permission.
 */
using IxdaLor.ERP.Application.Requests.Sales;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
namespace IxdaLor.ERP.Application.Handlers.Sales;

public class AdvancedSearchItemMRequestHandler(IUnitOfWork _unitOfWork):IRequestHandler<AdvancedSearchItemMRequest,Response<IEnumerable<SalesModel>>>
{
    public async Task<Response<IEnumerable<SalesModel>>> Handle(AdvancedSearchItemMRequest request, CancellationToken cancellationToken)
    {
        // The zero-quantity, space and any-word flags reach the repository unchanged, which
        // decides how they filter.
        var result = await _unitOfWork.InventoryDetails.GetItemsByNameAsync(request.Name, request.InventoryId, request.IncludeZeroQuantities
            , request.IncludeSpace, request.AnyWord, cancellationToken);

        return Response.Success(result);
    }
}
