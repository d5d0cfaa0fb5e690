/*
 * Parameterless query for the expense preload list, answered with a sequence of output models.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Queries.PreloadExpenses;

public record PreloadExpensesQuery() : IQuery<IEnumerable<OutputModel>>;
