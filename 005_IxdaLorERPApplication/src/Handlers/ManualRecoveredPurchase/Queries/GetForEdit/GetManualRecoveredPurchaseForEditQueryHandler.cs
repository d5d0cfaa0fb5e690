/*
 * Loads one manual recovered purchase in its edit shape. The gate here is the ViewItem permission,
 * unlike the filter and details handlers, which check ViewRecoveredPurchase. Without it the
 * response is Forbidden. A permitted call is answered by GetForEditAsync on a new
 * ManualRecoveredPurchaseBusiness.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.GetForEdit
{
    public class GetManualRecoveredPurchaseForEditQueryHandler(ApplicationParameters parameters) : IQueryHandler<GetManualRecoveredPurchaseForEditQuery, OutputEditModel>
    {
        private readonly ApplicationParameters _parameters = parameters;

        public async Task<Response<OutputEditModel>> Handle(GetManualRecoveredPurchaseForEditQuery request, CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewItem))
                return Response.Fail(ResponseState.Forbidden);

            return await new ManualRecoveredPurchaseBusiness(_parameters)
                .GetForEditAsync(request.Id);
        }
    }
}
