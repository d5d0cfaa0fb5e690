/*
 * Request to edit one manual recovered purchase: its Guid Id and the replacement InputModel,
 * answered with a string.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredPurchases;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredPurchase.Commands.Update
{
    public record UpdateManualRecoveredPurchaseCommand(
        Guid Id,
        InputModel Input) : ICommand<string>;
}
