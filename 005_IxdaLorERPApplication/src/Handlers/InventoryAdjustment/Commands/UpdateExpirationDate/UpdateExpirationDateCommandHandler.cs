/*
 * Changes the expiration date of one inventory detail row. A user without the AddItemDamage
 * permission gets Unauthorized, and a missing row gives NotFound. A found row is changed through
 * its Modify method, and the change is saved with one CompleteAsync call. The steps must run in
 * that order: permission, load, modify, save.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.UpdateExpirationDate
{
    public class UpdateExpirationDateCommandHandler : ICommandHandler<UpdateExpirationDateCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public UpdateExpirationDateCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response> Handle(UpdateExpirationDateCommand request, CancellationToken cancellationToken)
        {
            // The AddItemDamage permission guards this edit, the same permission the lookup
            // queries in this folder check.
            if (!_currentUser.HasPermission(EnumPermission.AddItemDamage))
                return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

            // The row is loaded and checked for existence before Modify is
            // called.
            var inventoryDetail = await _unitOfWork.InventoryDetails.FindAsync(request.InventoryDetailId, false);
            if (inventoryDetail == null)
                return Response.Fail(ResponseState.NotFound, Messages.NotFound);
            // Modify receives the nullable date as it stands, so a null ExpirationDate reaches the
            // entity.
            inventoryDetail.Modify(request.ExpirationDate);

            // Nothing is written until this call, so a Modify without a later CompleteAsync would
            // be lost.
            await _unitOfWork.CompleteAsync();

            return Response.SuccessEdit();
        }
    }
}
