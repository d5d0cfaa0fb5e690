/*
 * Pages and filters banks for users holding the ViewBank permission. The query object goes
 * unchanged to the bank repository's filter method, and the resulting paged list is wrapped in a
 * success response. Users without the permission get Unauthorized before any data access.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Bank;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Application.Handlers.Bank.Queries.Filter;

public class FilterBankQuery : IQuery<PagedList<BankDto>>
{
    public string? SearchTerm { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Paging defaults to page 1 with 10 items when the caller sets neither value.
    /// </summary>
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; } = 10;
}

public class FilterBankQueryHandler(
    IUnitOfWork _unitOfWork,
    ICurrentUser _currentUser)
    : IQueryHandler<FilterBankQuery, PagedList<BankDto>>
{
    public async Task<Response<PagedList<BankDto>>> Handle(
        FilterBankQuery request,
        CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewBank))
            return Response.Fail(ResponseState.Unauthorized);

        var banks = await _unitOfWork.Banks.GetByFilterAsync(request, cancellationToken);

        return Response.Success(banks);
    }
}
