/*
 * Query carrying an expense id, answered with that expense's output model.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Queries.GetExpense;

public record GetExpenseQuery(Guid Id) : IQuery<OutputModel>;
