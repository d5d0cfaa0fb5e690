/*
 * Looks up a Moamalat transaction's status by merchant reference through the injected
 * IMoamalatGateway. It first checks that the gateway is configured (Unavailable otherwise) and
 * that the reference is not blank (BadRequest).
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Payments;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Payments.Queries.GetStatus
{
    public class GetMoamalatStatusQueryHandler : IQueryHandler<GetMoamalatStatusQuery, MoamalatStatusModel>
    {
        private readonly IMoamalatGateway _gateway;

        public GetMoamalatStatusQueryHandler(IMoamalatGateway gateway)
        {
            _gateway = gateway;
        }

        public async Task<Response<MoamalatStatusModel>> Handle(GetMoamalatStatusQuery request, CancellationToken cancellationToken)
        {
            if (!_gateway.IsConfigured)
                return Response.Fail<MoamalatStatusModel>(ResponseState.Unavailable, "إعدادات بوابة الدفع غير مكتملة");

            if (string.IsNullOrWhiteSpace(request.MerchantReference))
                return Response.Fail<MoamalatStatusModel>(ResponseState.BadRequest, "مرجع العملية مطلوب");

            // The reference is trimmed before the call and the cancellation token is passed on;
            // whatever status comes back is returned as a success.
            var status = await _gateway.GetStatusAsync(request.MerchantReference.Trim(), cancellationToken);
            return Response.Success(status);
        }
    }
}
