/*
 * Loads one manual recovered sale in its edit shape. Unlike the listing and detail queries, it is
 * gated on the EditRecoveredSales permission, so a user can have view access here but not edit
 * access.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredSales;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Queries.GetForEdit;

public record GetManualRecoveredSaleForEditQuery(Guid Id) : IQuery<OutputEditModel>;

public class GetManualRecoveredSaleForEditQueryHandler(ApplicationParameters parameters)
    : IQueryHandler<GetManualRecoveredSaleForEditQuery, OutputEditModel>
{
    public async Task<Response<OutputEditModel>> Handle(
        GetManualRecoveredSaleForEditQuery request,
        CancellationToken cancellationToken)
    {
        if (!parameters.CurrentUser.HasPermission(Core.EnumPermission.EditRecoveredSales))
            return (Response<OutputEditModel>)Response.Fail(ResponseState.Unauthorized);
        // The Id goes to GetForEditAsync unchanged, and its Response is returned as is.
        return await new ManualRecoveredSaleBusiness(parameters, null).GetForEditAsync(request.Id);
    }
}
