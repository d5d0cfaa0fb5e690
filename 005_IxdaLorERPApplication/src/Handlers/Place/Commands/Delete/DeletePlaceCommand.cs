/*
 * Names the place to delete by its id; handling returns no payload.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Place.Commands.Delete;
public record DeletePlaceCommand(Guid Id) : ICommand;
