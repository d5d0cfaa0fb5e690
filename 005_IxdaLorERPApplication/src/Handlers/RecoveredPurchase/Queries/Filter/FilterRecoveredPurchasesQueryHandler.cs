/*
 * Answers the filter query in two steps. Users lacking the view-recovered-purchase permission get
 * a Forbidden response. All other users get the result of IndexAsync on a
 * RecoveredPurchaseBusiness built from ApplicationParameters.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Business.RecoveredPurchases;
using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.Filter;

public class FilterRecoveredPurchasesQueryHandler(ApplicationParameters _parameters) : IQueryHandler<FilterRecoveredPurchasesQuery, ICollection<OutputModel>>
{
    public async Task<Response<ICollection<OutputModel>>> Handle(FilterRecoveredPurchasesQuery request, CancellationToken cancellationToken)
    {
        // The permission test runs first, so no business object or query is created for a caller
        // who lacks it.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredPurchase)) return Response.Fail(ResponseState.Forbidden);
        var business = new RecoveredPurchaseBusiness(_parameters);
    
        return  await business.IndexAsync(request.Filter);
    }
}
