/*
 * Carries the identifier of an account to disable, as a command.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Commands.Disable;

public record DisableAccountCommand(Guid Id) : ICommand;
