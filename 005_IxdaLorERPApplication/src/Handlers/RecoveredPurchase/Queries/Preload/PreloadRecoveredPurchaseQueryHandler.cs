/*
 * Answers the recovered-purchase preload query by first checking the caller's permission and then
 * delegating to the recovered-purchase business class. A fresh RecoveredPurchaseBusiness is built
 * per request from the shared ApplicationParameters, so it carries the same unit of work and
 * current user the handler was given.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.RecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.Preload;

public class PreloadRecoveredPurchaseQueryHandler(ApplicationParameters parameters) : IQueryHandler<PreloadRecoveredPurchaseQuery, PreloadModel>
{
    private readonly ApplicationParameters _parameters = parameters;
    public async Task<Response<PreloadModel>> Handle(PreloadRecoveredPurchaseQuery request, CancellationToken cancellationToken)
    {
        // Without the ViewRecoveredPurchase permission the handler returns an Unauthorized failure
        // and never touches the business layer.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredPurchase)) { return Response.Fail(ResponseState.Unauthorized); }
        return await new RecoveredPurchaseBusiness(_parameters, null).PreloadAsync();
    }
}
