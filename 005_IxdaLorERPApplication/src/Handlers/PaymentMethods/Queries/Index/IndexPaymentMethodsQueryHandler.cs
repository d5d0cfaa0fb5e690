/*
 * Answers IndexPaymentMethodsQuery in two steps. It checks that the current user, taken from the
 * injected ApplicationParameters, holds ViewPaymentMethod. It then passes those same parameters to
 * a new PaymentMethodBusiness, whose IndexAsync builds the PreloadModel response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Queries.Index
{
    public class IndexPaymentMethodsQueryHandler : IQueryHandler<IndexPaymentMethodsQuery, PreloadModel>
    {
        private readonly ApplicationParameters _parameters;

        public IndexPaymentMethodsQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }

        public async Task<Response<PreloadModel>> Handle(IndexPaymentMethodsQuery request, CancellationToken cancellationToken)
        {
            // A refused user gets Forbidden with no message, and no business object is created.
            if (!_parameters.CurrentUser.HasPermission(EnumPermission.ViewPaymentMethod))
                return Response.Fail<PreloadModel>(ResponseState.Forbidden);

            return await new PaymentMethodBusiness(_parameters).IndexAsync();
        }
    }
}
