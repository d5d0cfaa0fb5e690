/*
 * Returns catalog sync models for a batch of item ids. It checks the sync permission and caps the
 * batch size, then cleans the ids and hands them to the item repository along with the
 * cancellation token.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sync.Queries.GetCatalogItemsByIds
{
    public class GetCatalogItemsByIdsQueryHandler : IQueryHandler<GetCatalogItemsByIdsQuery, List<CatalogSyncItemModel>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetCatalogItemsByIdsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<List<CatalogSyncItemModel>>> Handle(GetCatalogItemsByIdsQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.SyncCatalog))
                return Response.Fail<List<CatalogSyncItemModel>>(ResponseState.Unauthorized);

            // The cap is checked on the raw list before deduplication, so repeated and empty ids
            // count toward it: five copies of one id count as five.
            if (request.Ids.Count > GetCatalogItemsByIdsQuery.MaxIds)
                return Response.Fail<List<CatalogSyncItemModel>>(ResponseState.BadRequest, $"الحدّ {GetCatalogItemsByIdsQuery.MaxIds} معرّفاً في الدفعة");

            // إزالة التكرار والمعرّفات الفارغة
            var ids = request.Ids.Where(id => id != Guid.Empty).Distinct().ToList();

            // A cleaned list can be empty, for example when the batch held only Guid.Empty values,
            // and it is still passed to the repository.
            var items = await _unitOfWork.Item.SyncCatalogByIdsAsync(ids, cancellationToken);

            return Response.Success(items);
        }
    }
}
