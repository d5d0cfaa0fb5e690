/*
 * Returns the detail lines of one manual recovered purchase. The caller must hold
 * ViewRecoveredPurchase, or a Forbidden failure comes back before any business object is created.
 * Otherwise GetDetailsAsync on a fresh ManualRecoveredPurchaseBusiness answers the request, and
 * its response, success or failure, is returned as is.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.GetDetails
{
    public class GetManualRecoveredPurchaseDetailsQueryHandler(ApplicationParameters parameters)
    : IQueryHandler<GetManualRecoveredPurchaseDetailsQuery, IEnumerable<DetailOutputModel>>
    {
        private readonly ApplicationParameters _parameters = parameters;

        public async Task<Response<IEnumerable<DetailOutputModel>>> Handle(
            GetManualRecoveredPurchaseDetailsQuery request,
            CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredPurchase))
                return Response.Fail(ResponseState.Forbidden);

            return await new ManualRecoveredPurchaseBusiness(_parameters)
                .GetDetailsAsync(request.Id);
        }
    }
}
