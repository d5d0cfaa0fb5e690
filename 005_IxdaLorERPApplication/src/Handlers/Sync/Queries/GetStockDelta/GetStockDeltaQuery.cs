/*
 * Serves a stock delta read for sync clients, following the same guard-then-delegate path as the
 * catalog sync handler: a permission check, one repository call through the unit of work, then a
 * success wrapper.
 */
namespace IxdaLor.ERP.Application.Handlers.Sync.Queries.GetStockDelta;

using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

public record GetStockDeltaQuery(StockDeltaFilterModel Filter) : IQuery<StockDeltaResultModel>;

public class GetStockDeltaQueryHandler : IQueryHandler<GetStockDeltaQuery, StockDeltaResultModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetStockDeltaQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<StockDeltaResultModel>> Handle(GetStockDeltaQuery request, CancellationToken cancellationToken)
    {
        // Gated by the SyncCatalog permission, the same one the catalog sync query uses, so one
        // grant covers both reads.
        if (!_currentUser.HasPermission(EnumPermission.SyncCatalog))
        {
            return Response.Fail(ResponseState.Unauthorized);
        }

        // The repository result is returned as is, with no extra shaping here.
        var result = await _unitOfWork.Item.GetStockDeltaAsync(request.Filter, cancellationToken);
        return Response.Success(result);
    }
}
