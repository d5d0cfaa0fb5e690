/*
 * Deletes an accounts-tree node by handing the id to AccountsTreeBusiness and returning its
 * response unchanged. The handler does no permission or existence check of its own; all such rules
 * sit in the business class.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.AccountsTree.Commands.Delete;

public record DeleteAccountsTreeCommand(Guid Id) : ICommand;


public class DeleteAccountsTreeCommandHandler : ICommandHandler<DeleteAccountsTreeCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IMediator _mediator;


    public DeleteAccountsTreeCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IMediator mediator
        )
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _mediator = mediator;
    }

    public async Task<Response> Handle(DeleteAccountsTreeCommand request,
        CancellationToken cancellationToken)
    {
        // The business class receives the same unit of work, current user and mediator that were
        // injected here, so any work it does shares this request's unit of work.
        var parameters = new ApplicationParameters(_unitOfWork, _currentUser, _mediator);

        var accountTreeBusiness = new AccountsTreeBusiness(parameters);

        return await accountTreeBusiness.DeleteAsync(request.Id);
    }
}
