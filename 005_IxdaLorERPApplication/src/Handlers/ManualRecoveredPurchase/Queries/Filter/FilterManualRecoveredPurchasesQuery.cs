/*
 * Query for the manual recovered purchases that match a FilterModel, answered with a sequence of
 * OutputModel rows.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.Filter
{
    public record FilterManualRecoveredPurchasesQuery(
    FilterModel Filter)
    : IQuery<IEnumerable<OutputModel>>;
}
