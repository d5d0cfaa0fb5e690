/*
 * Request to create a market from an InputModel, answered with an ExtendOutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.Create;
public  record CreateMarketCommand(InputModel Input) :ICommand<ExtendOutputModel>;
