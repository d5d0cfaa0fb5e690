/*
 * A command that names the inventory to delete by its id and returns no payload.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.Delete;

public record DeleteInventoryCommand(Guid Id) : ICommand;
