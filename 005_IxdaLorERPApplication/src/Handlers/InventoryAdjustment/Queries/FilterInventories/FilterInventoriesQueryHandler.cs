/*
 * Returns inventories matching a name as key-value pairs, for picking an inventory in an
 * adjustment screen. A user without the AddItemDamage permission gets Unauthorized, and nothing is
 * read. Otherwise the repository's result is wrapped in Success.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.FilterInventories
{
    public class FilterInventoriesQueryHandler : IQueryHandler<FilterInventoriesQuery, List<KeyValuePair>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public FilterInventoriesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<List<KeyValuePair>>> Handle(FilterInventoriesQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.AddItemDamage))
                return Response.Fail<List<KeyValuePair>>(ResponseState.Unauthorized, Messages.DontHavePermission);

            // The repository already returns KeyValuePair items, so no mapping is needed here; an
            // empty list still counts as success.
            return Response.Success(await _unitOfWork.Inventory.GetAsync(request.Name));
        }
    }
}
