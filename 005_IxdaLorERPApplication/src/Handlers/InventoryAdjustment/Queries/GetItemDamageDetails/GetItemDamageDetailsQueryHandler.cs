/*
 * Returns the detail lines of one item damage record, mapped to OutputModel. It needs
 * ViewItemDamage, the read permission, not the AddItemDamage that the other handlers here check.
 * The repository loads the detail entities for the request Id. An empty set fails with BadRequest.
 * Otherwise ToOutputModel maps each entity.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.ItemDamageDetails;
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetItemDamageDetails
{
    public class GetItemDamageDetailsQueryHandler : IQueryHandler<GetItemDamageDetailsQuery, IEnumerable<OutputModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetItemDamageDetailsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<IEnumerable<OutputModel>>> Handle(GetItemDamageDetailsQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewItemDamage))
                return Response.Fail<IEnumerable<OutputModel>>(ResponseState.Unauthorized, Messages.DontHavePermission);

            IEnumerable<Core.Entities.ItemDamageDetails.ItemDamageDetail> damageDetail = await _unitOfWork.ItemDamages.GetItemDamageDetailsById(request.Id);

            // A count below one means no detail rows were found, including for an Id that does not
            // exist; the message used is InventoryMovementNotFound.
            if (damageDetail.Count() < 1)
                return Response.Fail<IEnumerable<OutputModel>>(ResponseState.BadRequest, Messages.InventoryMovementNotFound);

            // The explicit generic argument makes Success return IEnumerable<OutputModel>, the
            // type the handler signature promises.
            return Response.Success<IEnumerable<OutputModel>>(damageDetail.ToOutputModel());
        }
    }
}
