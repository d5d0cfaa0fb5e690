/*
 * Reports how much of an item is in stock in one inventory before it is added to a sales invoice,
 * split into whole boxes and loose pieces, for callers allowed to view sales invoices.
 */
using IxdaLor.ERP.Application.Requests.Sales;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Handlers.Sales;
public class GetItemAvailableQuantityBeforeAddHandler(IUnitOfWork _unitOfWork
    , ICurrentUser _currentUser):
    IRequestHandler<GetItemAvailableQuantityBeforeAddRequest, Response<ItemQuantityModel>>
{
    public async Task<Response<ItemQuantityModel>> Handle(GetItemAvailableQuantityBeforeAddRequest request, CancellationToken cancellationToken)
    {
        if(_currentUser.HasPermission(EnumPermission.ViewSalesInvoice) is false)
            return Response.Fail(ResponseState.Unauthorized);
        var result = await _unitOfWork.InventoryDetails
            .GetItemAvailableQuantityAsync(request.InventoryId , request.ItemId);

        var boxQuentity = await _unitOfWork.ItemMeasureUnit.GetBoxSizeQuantityAsync(request.ItemId);


        // Example: 27 available with a box size of 12 gives 2 boxes (2.25 truncated by the int
        // cast) and 3 pieces; a box size of 0 or less gives 0 boxes and all 27 as pieces, with no
        // division.
        return Response.Success(new ItemQuantityModel()
        {
            AvailableQuantity = result,
            PiceQuantity = boxQuentity > 0 ? result % boxQuentity : result,
            BoxQuantity = (int)(boxQuentity > 0 ? result / boxQuentity : 0m) 
        });
    }
}
