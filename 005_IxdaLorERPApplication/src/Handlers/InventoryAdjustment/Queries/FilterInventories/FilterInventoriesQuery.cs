/*
 * Filters inventories by name for a lookup list of key-value pairs.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Queries.FilterInventories
{
    public record FilterInventoriesQuery(string Name) : IQuery<List<KeyValuePair>>;
}
