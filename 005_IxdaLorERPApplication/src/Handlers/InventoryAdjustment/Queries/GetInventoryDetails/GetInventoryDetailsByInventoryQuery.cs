/*
 * Selects inventory detail rows by optional locker, optional inventory and a number, returning
 * damage models.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.GetInventoryDetails
{
    public record GetInventoryDetailsByInventoryQuery(Guid? LockerId, Guid? InventoryId, int Number) : IQuery<IEnumerable<CustomDamageModelV3>>;
}
