/*
 * Answers a market filter request by checking that the caller may view customers. It then has the
 * market repository search by the given filter, projecting each row with AsMarket.Model and
 * passing AsMarket.IgnoreDeleted. The paged result is wrapped in a success response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Markets;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Queries.Filter;

/// <summary>
/// استعلام تصفية الوسطاء
/// Filter Market Query
/// </summary>
public record FilterMarketQuery(FilterModel Filter) : IQuery<PaginationModel<OutputModel>>;

/// <summary>
/// معالج استعلام تصفية الوسطاء
/// Filter Market Query Handler
/// </summary>
public class FilterMarketQueryHandler : IQueryHandler<FilterMarketQuery, PaginationModel<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public FilterMarketQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    /// <summary>
    /// When the permission is missing it fails with Forbidden and no message text. Otherwise the
    /// search result is returned as it comes back, so an empty page still counts as a success.
    /// </summary>
    public async Task<Response<PaginationModel<OutputModel>>> Handle(FilterMarketQuery request, CancellationToken cancellationToken)
    {
        // التحقق من الصلاحيات - Check permissions
        if (!_currentUser.HasPermission(EnumPermission.ViewCustomer))
        {
            return Response.Fail(Core.Shared.ResponseState.Forbidden);
        }

        // تصفية الوسطاء - Filter markets
        var results = await _unitOfWork.Markets.SearchAsync(
            request.Filter,
            AsMarket.Model,
            AsMarket.IgnoreDeleted
        );

        return Response.Success(results);
    }
}
