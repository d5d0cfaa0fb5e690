/*
 * Declares the request for fetching catalog sync items by a collection of Guid identifiers, with a
 * public ceiling of 200 identifiers per request.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Sync;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sync.Queries.GetCatalogItemsByIds;

public record GetCatalogItemsByIdsQuery(IReadOnlyCollection<Guid> Ids) : IQuery<List<CatalogSyncItemModel>>
{
    public const int MaxIds = 200;
}
