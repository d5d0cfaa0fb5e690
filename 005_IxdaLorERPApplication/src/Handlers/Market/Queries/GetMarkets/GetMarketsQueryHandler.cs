/*
 * Serves the market list by handing the filter to MarketBusiness instead of querying the
 * repository here. The handler only gathers the unit of work, current user and mediator into
 * ApplicationParameters, builds MarketBusiness with them, and returns its IndexAsync task
 * directly.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Markets;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Queries.GetMarkets;

/// <summary>
/// استعلام جلب قائمة الوسطاء
/// Get Markets Query
/// </summary>
public record GetMarketsQuery(FilterModel Filter) : IQuery<PaginationModel<OutputModel>>;

/// <summary>
/// معالج استعلام جلب قائمة الوسطاء
/// Get Markets Query Handler
/// </summary>
public class GetMarketsQueryHandler : IQueryHandler<GetMarketsQuery, PaginationModel<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;

    public GetMarketsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    /// <summary>
    /// Unlike the other market queries, it checks no permission itself and does not await. The task
    /// from IndexAsync is returned unchanged, so any result or exception comes straight from
    /// MarketBusiness.
    /// </summary>
    public Task<Response<PaginationModel<OutputModel>>> Handle(GetMarketsQuery request, CancellationToken cancellationToken)
    {
        var applicationParameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);
        return new MarketBusiness(applicationParameters).IndexAsync(request.Filter);
    }
}
