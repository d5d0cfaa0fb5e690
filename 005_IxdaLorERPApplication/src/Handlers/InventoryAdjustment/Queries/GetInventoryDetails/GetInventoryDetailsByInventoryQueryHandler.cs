/*
 * Loads the detail rows of an inventory, optionally narrowed to a locker, as CustomDamageModelV3
 * items. The caller needs the AddItemDamage permission, or gets Unauthorized. The repository query
 * is told to include rows whose quantity is zero. An empty result is an error here, unlike the two
 * filter queries.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.InventoryDetails;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetInventoryDetails
{
    public class GetInventoryDetailsByInventoryQueryHandler : IQueryHandler<GetInventoryDetailsByInventoryQuery, IEnumerable<CustomDamageModelV3>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetInventoryDetailsByInventoryQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<IEnumerable<CustomDamageModelV3>>> Handle(GetInventoryDetailsByInventoryQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.AddItemDamage))
                return Response.Fail<IEnumerable<CustomDamageModelV3>>(ResponseState.Unauthorized, Messages.DontHavePermission);

            // The repository takes InventoryId before LockerId, the reverse of the record's order,
            // so the arguments must stay in this order. GetWithZeroQuantity keeps zero-quantity
            // rows in the result.
            IEnumerable<CustomDamageModelV3> inventoryDetails = await _unitOfWork.InventoryDetails.GetInventoryDetailsV3Async(true, request.InventoryId, request.LockerId, request.Number, AsInventoryDetails.GetWithZeroQuantity);

            // No rows returns BadRequest with the inventoryIsEmpty message, not NotFound; Count()
            // walks the whole sequence to find this.
            if (inventoryDetails.Count() == 0)
                return Response.Fail<IEnumerable<CustomDamageModelV3>>(ResponseState.BadRequest, Messages.inventoryIsEmpty);

            return Response.Success(inventoryDetails);
        }
    }
}
