/*
 * Answers a single-expense query by wrapping the injected unit of work, current user and mediator
 * in an ApplicationParameters object. It then delegates the lookup to ExpenseBusiness.FindAsync
 * and returns that response unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.Expenses;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Queries.GetExpense;

public class GetExpenseQueryHandler : IQueryHandler<GetExpenseQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;


    public GetExpenseQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }
    public async Task<Response<OutputModel>> Handle(GetExpenseQuery request, CancellationToken cancellationToken)
    {
        // Fresh parameter and business objects are built per call; the handler itself holds only
        // its injected services.
        var operation = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);
        return await new ExpenseBusiness(operation).FindAsync(request.Id);
    }
}
