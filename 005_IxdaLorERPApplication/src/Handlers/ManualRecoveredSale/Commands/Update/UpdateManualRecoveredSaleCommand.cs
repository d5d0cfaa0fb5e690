/*
 * Request to edit one manual recovered sale: its Guid Id and the replacement InputModel, answered
 * with a string.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Update
{
    public record UpdateManualRecoveredSaleCommand(
        Guid Id,
        InputModel Input) : ICommand<string>;
}
