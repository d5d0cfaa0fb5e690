/*
 * Asks to set one inventory detail's expiration date; null is passed on as is.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.UpdateExpirationDate
{
    public record UpdateExpirationDateCommand(Guid InventoryDetailId, DateTime? ExpirationDate) : ICommand;
}
