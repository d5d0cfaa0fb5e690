/*
 * Returns lockers matching a name as key-value pairs, for picking a locker. It follows the same
 * permission check as the inventory filter: without AddItemDamage the user gets Unauthorized. The
 * locker repository returns locker data that must be turned into pairs. The ToListKeyPair
 * extension does that before the Success wrapping.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Lockers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.FilterLockers
{
    public class FilterLockersQueryHandler : IQueryHandler<FilterLockersQuery, List<KeyValuePair>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public FilterLockersQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<List<KeyValuePair>>> Handle(FilterLockersQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.AddItemDamage))
                return Response.Fail<List<KeyValuePair>>(ResponseState.Unauthorized, Messages.DontHavePermission);

            // An empty match becomes an empty list that is still wrapped in Success, not an error.
            return Response.Success((await _unitOfWork.Lockers.GetAsync(request.Name)).ToListKeyPair());
        }
    }
}
