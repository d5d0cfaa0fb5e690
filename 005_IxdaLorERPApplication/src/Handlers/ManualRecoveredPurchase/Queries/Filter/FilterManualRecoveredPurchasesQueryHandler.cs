/*
 * Returns the filtered list of manual recovered purchases, but only to users who hold the
 * ViewRecoveredPurchase permission. Anyone else gets a Forbidden failure before the business layer
 * is touched. An allowed request goes to a new ManualRecoveredPurchaseBusiness built from the
 * injected parameters, and its IndexAsync response is returned unchanged.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ManualRecoveredPurchases;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.Filter
{
    public class FilterManualRecoveredPurchasesQueryHandler(ApplicationParameters parameters) : IQueryHandler<FilterManualRecoveredPurchasesQuery, IEnumerable<OutputModel>>
    {
        private readonly ApplicationParameters _parameters = parameters;

        public async Task<Response<IEnumerable<OutputModel>>> Handle(FilterManualRecoveredPurchasesQuery request, CancellationToken cancellationToken)
        {
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredPurchase))
                return Response.Fail(ResponseState.Forbidden);

            return await new ManualRecoveredPurchaseBusiness(_parameters)
                .IndexAsync(request.Filter);
        }
    }
}
