/*
 * Serves a paged catalog sync read. The handler checks the caller's SyncCatalog permission, then
 * passes the filter unchanged to the item repository reached through the unit of work, and wraps
 * the returned page in a success response.
 */
namespace IxdaLor.ERP.Application.Handlers.Sync.Queries.GetCatalogSync;

using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

public record GetCatalogSyncQuery(CatalogSyncFilterModel Filter) : IQuery<PaginationModel<CatalogSyncItemModel>>;

public class GetCatalogSyncQueryHandler : IQueryHandler<GetCatalogSyncQuery, PaginationModel<CatalogSyncItemModel>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetCatalogSyncQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<PaginationModel<CatalogSyncItemModel>>> Handle(GetCatalogSyncQuery request, CancellationToken cancellationToken)
    {
        // The check runs before any repository access, so an unauthorized caller gets an
        // Unauthorized failure and no query is issued.
        if (!_currentUser.HasPermission(EnumPermission.SyncCatalog))
        {
            return Response.Fail(ResponseState.Unauthorized);
        }

        var result = await _unitOfWork.Item.SyncCatalogAsync(request.Filter, cancellationToken);
        return Response.Success(result);
    }
}
