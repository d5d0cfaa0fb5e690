/*
 * Lists recovered sales that match a filter, gated by the ViewRecoveredSales permission. When the
 * check passes, the filter goes unchanged to IndexAsync on a new RecoveredSaleBusiness built from
 * the injected ApplicationParameters.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.Filter;

public class FilterRecoveredSalesQueryHandler(ApplicationParameters parameters) : IQueryHandler<FilterRecoveredSalesQuery, IEnumerable<OutputModel>>
{
    private readonly ApplicationParameters _parameters = parameters;

    public async Task<Response<IEnumerable<OutputModel>>> Handle(FilterRecoveredSalesQuery request, CancellationToken cancellationToken)
    {
        // A caller lacking ViewRecoveredSales gets an Unauthorized failure before any query runs.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredSales)) { return Response.Fail(ResponseState.Unauthorized); }
        return await new RecoveredSaleBusiness(_parameters, null).IndexAsync(request.Filter);
    }
}
