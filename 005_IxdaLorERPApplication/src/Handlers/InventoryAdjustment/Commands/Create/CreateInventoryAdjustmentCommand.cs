/*
 * Carries an inventory adjustment's input model to its create handler.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ItemDamages;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.Create
{
    public record CreateInventoryAdjustmentCommand(InputModel Input) : ICommand;
}
