/*
 * Asks for every locker as a list of key-value pairs.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Locker.Queries.GetLockers;

public record GetLockersQuery : IQuery<List<KeyValuePair>>;
