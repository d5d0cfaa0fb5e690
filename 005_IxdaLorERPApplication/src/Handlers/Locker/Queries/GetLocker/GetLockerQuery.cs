/*
 * Asks for the full output model of one locker, by its identifier.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Lockers;

namespace IxdaLor.ERP.Application.Handlers.Locker.Queries.GetLocker;

public record GetLockerQuery(Guid Id) : IQuery<OutputModel>;
