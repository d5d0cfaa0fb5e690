/*
 * Lists inventory movements that match a filter. The handler first checks the current user in the
 * application parameters for the view-movement permission. If that is missing, it fails with an
 * Unauthorized state and no message text. Otherwise it builds a business object and returns the
 * response of its index call as is.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.InventoryMovements;

namespace IxdaLor.ERP.Application.Handlers.InventoryMovements.Queries.Filter
{
    public record FilterInventoryMovementsQuery(FilterModel Filter) : IQuery<ICollection<OutputModel>>;

    public class FilterInventoryMovementsQueryHandler : IQueryHandler<FilterInventoryMovementsQuery, ICollection<OutputModel>>
    {
        private readonly ApplicationParameters _paramters;
        public FilterInventoryMovementsQueryHandler(ApplicationParameters parameters)
        {
            _paramters = parameters;
        }
        public async Task<Response<ICollection<OutputModel>>> Handle(FilterInventoryMovementsQuery request, CancellationToken cancellationToken)
        {
            // Unlike the adjustment handlers, this failure passes only the state, so no message
            // text is attached.
            if (!_paramters.CurrentUser.HasPermission(EnumPermission.ViewInventoryMovement))
                return Response.Fail(state: ResponseState.Unauthorized);
            var business = new InventoryMovementBusiness(_paramters, null);
            // The business layer's response, success or failure, is passed through unchanged.
            return await business.IndexAsync(request.Filter);
        }
    }
}
