/*
 * A command that pairs the id of the inventory to edit with its new input, answered with the
 * updated model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Inventorys;

namespace IxdaLor.ERP.Application.Handlers.Inventory.Commands.Update;

public record UpdateInventoryCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
