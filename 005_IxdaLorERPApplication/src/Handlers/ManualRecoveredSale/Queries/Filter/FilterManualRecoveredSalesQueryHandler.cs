/*
 * Serves the filtered list of manual recovered sales. It first checks that the current user has
 * the CancelSalesInvoice permission, then passes the request's filter to
 * ManualRecoveredSaleBusiness.IndexAsync and returns that result.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Queries.Filter;

public record FilterManualRecoveredSalesQuery(FilterModel Filter) : IQuery<IEnumerable<OutputModel>>;

public class FilterManualRecoveredSalesQueryHandler(ApplicationParameters parameters)
    : IQueryHandler<FilterManualRecoveredSalesQuery, IEnumerable<OutputModel>>
{
    public async Task<Response<IEnumerable<OutputModel>>> Handle(
        FilterManualRecoveredSalesQuery request,
        CancellationToken cancellationToken)
    {
        if (!parameters.CurrentUser.HasPermission(Core.EnumPermission.CancelSalesInvoice))
            return (Response<IEnumerable<OutputModel>>)Response.Fail(ResponseState.Unauthorized);
        // A new business object is built for each call, with null as its second argument.
        return await new ManualRecoveredSaleBusiness(parameters, null).IndexAsync(request.Filter);
    }
}
