/*
 * Query naming one manual recovered purchase by Guid, answered with its detail lines as
 * DetailOutputModel items.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.GetDetails
{
    public record GetManualRecoveredPurchaseDetailsQuery(Guid Id)
    : IQuery<IEnumerable<DetailOutputModel>>;
}
