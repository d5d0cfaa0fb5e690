/*
 * Loads one recovered sale in its edit shape, gated by the EditRecoveredSales permission rather
 * than the view permission. The Guid from the query is passed straight to LoadEditAsync, and that
 * call's response is returned unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.GetForEdit;

public class GetRecoveredSaleForEditQueryHandler(ApplicationParameters parameters) : IQueryHandler<GetRecoveredSaleForEditQuery, OutputEditModel>
{
    private readonly ApplicationParameters _parameters = parameters;

    public async Task<Response<OutputEditModel>> Handle(GetRecoveredSaleForEditQuery request, CancellationToken cancellationToken)
    {
        // A caller lacking EditRecoveredSales gets an Unauthorized failure and LoadEditAsync is
        // not called.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.EditRecoveredSales)) { return Response.Fail(ResponseState.Unauthorized); }
        return await new RecoveredSaleBusiness(_parameters, null).LoadEditAsync(request.Id);
    }
}
