/*
 * Searches item movements by a filter model and returns a paginated result. The handler gets
 * ApplicationParameters ready-made through injection, along with the department filter service. It
 * hands both and the filter to ItemMovementBusiness, and checks no permission of its own.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemComponent.ItemMovements;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Application.Handlers.ItemMovements.Queries.Search;

public record SearchItemMovementsQuery(FilterModel Filter) : IQuery<PaginationModel<OutputModel>>;

public class SearchItemMovementsQueryHandler : IQueryHandler<SearchItemMovementsQuery, PaginationModel<OutputModel>>
{
    private readonly ApplicationParameters _parameters;
    private readonly IDepartmentFilterService _departmentFilterService;

    public SearchItemMovementsQueryHandler(ApplicationParameters parameters, IDepartmentFilterService departmentFilterService)
    {
        _parameters = parameters;
        _departmentFilterService = departmentFilterService;
    }

    public Task<Core.Shared.Response<PaginationModel<OutputModel>>> Handle(SearchItemMovementsQuery request, CancellationToken cancellationToken)
    {
        // Returns the business task directly without awaiting, so any response or exception comes
        // straight from SearchAsync.
        return new IxdaLor.ERP.Application.Business.ItemComponent.ItemMovements.ItemMovementBusiness(_parameters, _departmentFilterService).SearchAsync(request.Filter);
    }
}
