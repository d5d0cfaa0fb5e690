/*
 * Loads a recovered purchase for editing. After confirming the view permission, it builds a
 * RecoveredPurchaseBusiness and returns LoadEditAsync's response for the requested Guid.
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

namespace IxdaLor.ERP.Application.Handlers.RecoveredPurchase.Queries.GetForEdit;

public class GetRecoveredPurchaseForEditQueryHandler(ApplicationParameters _parameters) : IQueryHandler<GetRecoveredPurchaseForEditQuery, OutputEditModel>
{
   
    public async Task<Response<OutputEditModel>> Handle(GetRecoveredPurchaseForEditQuery request, CancellationToken cancellationToken)
    {
        // The view permission, not an edit permission, gates this load; a caller without it gets
        // Forbidden and no lookup happens.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewRecoveredPurchase)) return Response.Fail(ResponseState.Forbidden);
        var business = new RecoveredPurchaseBusiness(_parameters);

        return  await business.LoadEditAsync(request.Id);
    }
}
