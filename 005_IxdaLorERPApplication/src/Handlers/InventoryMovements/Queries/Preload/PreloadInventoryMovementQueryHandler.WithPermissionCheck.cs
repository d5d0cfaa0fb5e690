/*
 * Supplies the preload model for inventory movement screens, behind the view-movement permission.
 * A user without it gets an Unauthorized failure with no message text. Otherwise a business object
 * built from the application parameters produces the preload response, which is returned
 * unchanged.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Application.Business.InventoryMovements;

namespace IxdaLor.ERP.Application.Handlers.InventoryMovements.Queries.Preload
{
    public class PreloadInventoryMovementQueryHandler : IQueryHandler<PreloadInventoryMovementQuery, PreloadModel>
    {
        private readonly ApplicationParameters _paramters;
        public PreloadInventoryMovementQueryHandler(ApplicationParameters parameters)
        {
            _paramters = parameters;
        }

        public async Task<Response<PreloadModel>> Handle(PreloadInventoryMovementQuery request, CancellationToken cancellationToken)
        {
            if (!_paramters.CurrentUser.HasPermission(EnumPermission.ViewInventoryMovement))
                return Response.Fail(state: ResponseState.Unauthorized);
            var business = new InventoryMovementBusiness(_paramters, null);
            // The check above runs first, so the preload work happens only for permitted users.
            return await business.PreloadAsync();
        }
    }
}
