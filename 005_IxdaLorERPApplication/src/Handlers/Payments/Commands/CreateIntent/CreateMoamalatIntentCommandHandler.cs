/*
 * Validates a request to open a Moamalat payment and, when every check passes, asks the injected
 * IMoamalatGateway to create the intent. The checks run in this order: gateway configured
 * (Unavailable), amount above zero, then a merchant reference, supplied or generated, within the
 * length range (both BadRequest). All work is synchronous, so each result is wrapped with
 * Task.FromResult.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Payments;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Payments.Commands.CreateIntent
{
    public class CreateMoamalatIntentCommandHandler : ICommandHandler<CreateMoamalatIntentCommand, MoamalatIntentModel>
    {
        // مدى طول مرجع العملية.
        private const int MinReferenceLength = 10;
        /// <summary>
        /// The range is inclusive; a generated Guid string in its default 36-character form sits
        /// exactly at the upper bound.
        /// </summary>
        private const int MaxReferenceLength = 36;

        private readonly IMoamalatGateway _gateway;

        public CreateMoamalatIntentCommandHandler(IMoamalatGateway gateway)
        {
            _gateway = gateway;
        }

        public Task<Response<MoamalatIntentModel>> Handle(CreateMoamalatIntentCommand request, CancellationToken cancellationToken)
        {
            if (!_gateway.IsConfigured)
                return Task.FromResult(Response.Fail<MoamalatIntentModel>(ResponseState.Unavailable, "إعدادات بوابة الدفع غير مكتملة"));

            if (request.Input.Amount <= 0)
                return Task.FromResult(Response.Fail<MoamalatIntentModel>(ResponseState.BadRequest, "المبلغ يجب أن يكون أكبر من صفر"));

            // A supplied reference is trimmed before its length is tested, so "  AB-12345  "
            // counts as 8 characters and is rejected.
            var reference = string.IsNullOrWhiteSpace(request.Input.MerchantReference)
                ? Guid.NewGuid().ToString()
                : request.Input.MerchantReference.Trim();

            if (reference.Length < MinReferenceLength || reference.Length > MaxReferenceLength)
                return Task.FromResult(Response.Fail<MoamalatIntentModel>(ResponseState.BadRequest,
                    $"مرجع العملية يجب أن يكون بين {MinReferenceLength} و{MaxReferenceLength} محرفاً"));

            var intent = _gateway.CreateIntent(request.Input.Amount, reference);
            return Task.FromResult(Response.Success(intent));
        }
    }
}
