/*
 * Query record carrying a payment method's Guid; its result type is OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PaymentMethods;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Queries.Get
{
    public record GetPaymentMethodQuery(Guid Id) : IQuery<OutputModel>;
}
