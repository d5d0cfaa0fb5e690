/*
 * Reads one payment method by id. The view permission is checked on the current user from
 * ApplicationParameters, then PaymentMethodBusiness.FindAsync produces the Response returned to
 * the caller.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Queries.Get;

public class GetPaymentMethodQueryHandler : IQueryHandler<GetPaymentMethodQuery, OutputModel>
{
    private readonly ApplicationParameters _parameters;

    public GetPaymentMethodQueryHandler(ApplicationParameters parameters)
    {
        _parameters = parameters;
    }

    public async Task<Response<OutputModel>> Handle(GetPaymentMethodQuery request, CancellationToken cancellationToken)
    {
        // Without ViewPaymentMethod the call ends with Forbidden before any business object is
        // created.
        if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewPaymentMethod))
        {
            return Response.Fail(ResponseState.Forbidden);
        }

        var business = new PaymentMethodBusiness(_parameters);
        return await business.FindAsync(request.Id);
    }
}
