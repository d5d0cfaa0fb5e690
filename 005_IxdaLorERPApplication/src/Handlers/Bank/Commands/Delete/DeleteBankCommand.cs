/*
 * Command carrying only the id of the bank to delete.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.Delete;

public record DeleteBankCommand(Guid Id) : ICommand;
