/*
 * Command carrying the input for a new expense, answered with the created expense's output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Expenses;

namespace IxdaLor.ERP.Application.Handlers.Expense.Commands.Create;

public record CreateExpenseCommand(InputModel Input) : ICommand<OutputModel>;
