/*
 * Command carrying only the identifier of the expense to delete.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Expense.Commands.Delete;

public record DeleteExpenseCommand(Guid Id) : ICommand;
