/*
 * Request to update market Id from an InputModel, returning an ExtendOutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.Update;
public record UpdateMarketCommand(Guid Id,InputModel Input) : ICommand<ExtendOutputModel>;
