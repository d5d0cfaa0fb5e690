/*
 * Fetches one market by id for a caller who may view customers and turns it into the extended
 * output model. The repository lookup is its only data access. A missing market and one flagged
 * IsDeleted both give the same NotFound failure, so callers cannot tell the two apart.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Markets;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Queries.GetMarket;

/// <summary>
/// استعلام جلب وسيط بالمعرف
/// Get Market Query
/// </summary>
    public record GetMarketQuery(Guid Id) : IQuery<ExtendOutputModel>;

    /// <summary>
    /// معالج استعلام جلب وسيط بالمعرف
    /// Get Market Query Handler
    /// </summary>
    public class GetMarketQueryHandler : IQueryHandler<GetMarketQuery, ExtendOutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public GetMarketQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<ExtendOutputModel>> Handle(GetMarketQuery request, CancellationToken cancellationToken)
        {
            // التحقق من الصلاحيات - Check permissions
            if (!_currentUser.HasPermission(EnumPermission.ViewCustomer))
            {
                // Forbidden here carries no message text, unlike the NotFound branch below, which
                // adds MarketNotFound.
                return Response.Fail(ResponseState.Forbidden);
            }

            // جلب الوسيط - Get market
            var market = await _unitOfWork.Markets.FindAsync(request.Id, true);

            // A record flagged IsDeleted is treated exactly like an absent one, so deleted markets
            // stay hidden from this query.
            if (market is null || market.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Messages.MarketNotFound);
            }

            return Response.Success(market.ToExtendModel());
        }
    }
