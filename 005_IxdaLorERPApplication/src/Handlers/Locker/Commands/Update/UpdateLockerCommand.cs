/*
 * Defines the request that carries the identifier of a locker to update, together with its new
 * input.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Lockers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.Update;

public record UpdateLockerCommand(Guid Id, InputModel Input) : ICommand<KeyValuePair>;
