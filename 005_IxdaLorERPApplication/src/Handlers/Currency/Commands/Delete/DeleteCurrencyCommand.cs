/*
 * Carries the Id of the currency to delete as a command.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Currency.Commands.Delete;

public record DeleteCurrencyCommand(Guid Id):ICommand;
