/*
 * Request to record a new manual recovered sale from an InputModel, answered with a CreatedModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManualRecoveredSale.Commands.Create
{
    public record CreateManualRecoveredSaleCommand(
        InputModel Input) : ICommand<CreatedModel>;
}
