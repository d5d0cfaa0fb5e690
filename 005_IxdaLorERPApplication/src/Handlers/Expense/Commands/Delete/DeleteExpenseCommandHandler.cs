/*
 * Deletes an expense in a fixed order: a permission check, a lookup by id, then changes to the
 * expense and its linked account. The handler returns Forbidden or NotFound early, before anything
 * is changed. Otherwise it disables the account and removes the expense. It then publishes a
 * disabled-account event with the account's id and next sequence, and only then saves the pending
 * changes through the unit of work.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Commands.Delete;

public class DeleteExpenseCommandHandler : ICommandHandler<DeleteExpenseCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteExpenseCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteExpenseCommand request, CancellationToken cancellationToken)
    {
        var AllowQuery = _currentUser.HasPermission(EnumPermission.DeleteExpense);

        if (!AllowQuery)
        {
            return Response.Fail(state: ResponseState.Forbidden, message: Messages.DontHavePermission);
        }

        Core.Entities.Expenses.Expense? record = await _unitOfWork.Expenses.FindAsync(request.Id, true);

        // A null result means no expense has this id, which is answered with NotFound.
        if (record == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.ExpenseNotFound);
        }

        // Both changes stay pending in the unit of work until CompleteAsync below commits them
        // together.
        record.Account.Disable();
        record.Remove();

        await _eventPublisher.PublishAsync(
            record.Account.ToDisabledDto(),
            record.Account.Id,
            record.Account.NextSequence(),
            cancellationToken);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
