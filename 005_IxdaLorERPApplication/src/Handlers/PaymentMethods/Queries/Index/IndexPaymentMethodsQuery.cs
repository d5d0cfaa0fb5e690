/*
 * Parameterless query record whose handler answers with a PreloadModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.PaymentMethods;

namespace IxdaLor.ERP.Application.Handlers.PaymentMethods.Queries.Index
{
    public record IndexPaymentMethodsQuery() : IQuery<PreloadModel>;
}
