/*
 * Asks for the places under a parent id, as key-value pairs.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Queries.GetChildren;
public record GetPlaceChildrenQuery(Guid ParentId) : IQuery<List<KeyValuePair>>;
