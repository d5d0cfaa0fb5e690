/*
 * Command pairing an expense id with new input; returns the updated model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Expenses;

namespace IxdaLor.ERP.Application.Handlers.Expense.Commands.Update;

public record UpdateExpenseCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
