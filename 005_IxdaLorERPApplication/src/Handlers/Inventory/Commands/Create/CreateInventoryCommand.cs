/*
 * A command that carries the input model for a new inventory and is answered with the created
 * inventory's output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Inventorys;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.Create;

public record CreateInventoryCommand(InputModel Input) : ICommand<OutputModel>;
