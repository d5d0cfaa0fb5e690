/*
 * Filters lockers by name for a lookup list of key-value pairs.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.FilterLockers
{
    public record FilterLockersQuery(string Name) : IQuery<List<KeyValuePair>>;
}
