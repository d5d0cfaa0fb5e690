/*
 * Query naming one manual recovered purchase by Guid, answered with its OutputEditModel for
 * editing.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Queries.GetForEdit
{
    public record GetManualRecoveredPurchaseForEditQuery(Guid Id) : IQuery<OutputEditModel>;
}
