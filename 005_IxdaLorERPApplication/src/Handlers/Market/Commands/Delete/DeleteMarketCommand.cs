/*
 * Request to delete the market identified by Id, with no payload returned.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.Delete;
public  record DeleteMarketCommand(Guid Id):ICommand;
