/*
 * Serves the expense preload query by bundling the injected unit of work, current user and
 * mediator into ApplicationParameters. It hands them to a new ExpenseBusiness whose PreloadAsync
 * response is returned as is.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Expenses;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Queries.PreloadExpenses;

public class PreloadExpensesQueryHandler : IQueryHandler<PreloadExpensesQuery, IEnumerable<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;


    public PreloadExpensesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }
    public async Task<Response<IEnumerable<OutputModel>>> Handle(PreloadExpensesQuery request, CancellationToken cancellationToken)
    {
        // Built anew on every request, like the single-expense handler, so no business object
        // outlives a call.
        var operation = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);
        return await new ExpenseBusiness(operation).PreloadAsync();
    }
}
