/*
 * Answers the recovered-sale preload query after checking the ViewRecoveredSales permission, the
 * same one the filter handler uses. On success it calls LoadAsync on a new RecoveredSaleBusiness
 * built from the injected ApplicationParameters and returns that call's response unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredSales;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredSale.Queries.Preload;

public class PreloadRecoveredSaleQueryHandler(ApplicationParameters parameters) : IQueryHandler<PreloadRecoveredSaleQuery, PreloadModel>
{
    private readonly ApplicationParameters _parameters = parameters;

    public async Task<Response<PreloadModel>> Handle(PreloadRecoveredSaleQuery request, CancellationToken cancellationToken)
    {
        // A caller lacking ViewRecoveredSales gets an Unauthorized failure and LoadAsync is never
        // reached.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredSales)) { return Response.Fail(ResponseState.Unauthorized); }
        return await new RecoveredSaleBusiness(_parameters, null).LoadAsync();
    }
}
