/*
 * Carries a batch of item ids to sync. Ids starts as an empty list, so a batch that is never set
 * is empty rather than null.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Sync;

namespace IxdaLor.ERP.Application.Handlers.Sync.Queries.GetCatalogItemsByIds
{
    public class GetCatalogItemsByIdsQuery : IQuery<List<CatalogSyncItemModel>>
    {
        public List<Guid> Ids { get; set; } = new List<Guid>();
    }
}
