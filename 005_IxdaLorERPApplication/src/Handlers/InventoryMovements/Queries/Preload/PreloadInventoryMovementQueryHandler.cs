/*
 * Loads all customers and all inventories, maps each list to models, and returns them together in
 * one preload model.
 */
using MediatR;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryMovements.Queries.Preload;

public class PreloadInventoryMovementQueryHandler(IUnitOfWork _unitOfWork)
    : IRequestHandler<PreloadInventoryMovementQuery, Response<Core.Models.InventoryMovements.PreloadModel>>
{

    public async Task<Response<Core.Models.InventoryMovements.PreloadModel>> Handle(PreloadInventoryMovementQuery request, CancellationToken cancellationToken)
    {

        var customers = (await _unitOfWork.Customers.GetAllAsync()).ToModel();

        var inventories = (await _unitOfWork.Inventory.GetAllAsync()).ToModel();             

        // Only a null result from either mapping fails with NotFound. An empty but non-null list
        // still succeeds.
        if (customers is null || inventories is null)
        {
            return Response.Fail<Core.Models.InventoryMovements.PreloadModel>(Core.Shared.ResponseState.NotFound);
        }

        Core.Models.InventoryMovements.PreloadModel model = new()
        {
            Customers = customers,
            Inventorys = inventories
        };

        return Response.Success(model);
    }
}
