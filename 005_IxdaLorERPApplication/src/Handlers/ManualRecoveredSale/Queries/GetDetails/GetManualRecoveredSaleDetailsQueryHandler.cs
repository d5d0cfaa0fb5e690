/*
 * Returns the detail rows of one manual recovered sale by its Id. It uses the same
 * CancelSalesInvoice permission gate as the filtered listing, and an Unauthorized failure is
 * returned before any data is read.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Queries.GetDetails;

public record GetManualRecoveredSaleDetailsQuery(Guid Id) : IQuery<IEnumerable<DetailOutputModel>>;

public class GetManualRecoveredSaleDetailsQueryHandler(ApplicationParameters parameters)
    : IQueryHandler<GetManualRecoveredSaleDetailsQuery, IEnumerable<DetailOutputModel>>
{
    public async Task<Response<IEnumerable<DetailOutputModel>>> Handle(
        GetManualRecoveredSaleDetailsQuery request,
        CancellationToken cancellationToken)
    {
        if (!parameters.CurrentUser.HasPermission(Core.EnumPermission.CancelSalesInvoice))
            return (Response<IEnumerable<DetailOutputModel>>)Response.Fail(ResponseState.Unauthorized);
        // The Id goes to GetDetailsAsync unchanged, and that call's Response, success or failure,
        // is passed straight back to the caller.
        return await new ManualRecoveredSaleBusiness(parameters, null).GetDetailsAsync(request.Id);
    }
}
