/*
 * Updates an expense after a permission check and a lookup by id, returning Forbidden or NotFound
 * early. The linked account is renamed only when the input name differs, and only then is an
 * account-updated event published carrying the previous name. The classification is set on every
 * successful lookup. The changes are then saved and the expense is mapped to its output model.
 * Entity Framework save failures become an Unacceptable response rather than an exception.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Expenses;
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Expense.Commands.Update;

public class UpdateExpenseCommandHandler : ICommandHandler<UpdateExpenseCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateExpenseCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(UpdateExpenseCommand request, CancellationToken cancellationToken)
    {
        var AllowQuery = _currentUser.HasPermission(EnumPermission.EditExpense);
        if (!AllowQuery)
        {
            return Response.Fail(state: ResponseState.Forbidden, message: Messages.DontHavePermission);
        }

        var record = await _unitOfWork.Expenses.FindAsync(request.Id, true);
        if (record == null)
        {
            return Response.Fail(state: ResponseState.NotFound, message: Messages.ExpenseNotFound);
        }

        // Captured before Modify runs so the event can still carry the name the account had before
        // the rename.
        var oldName = record.Account.Name;
        // With an equal name, e.g. "Rent" replaced by "Rent", there is no rename and no event, and
        // the account's sequence is not advanced.
        if (record.Account.Name != request.Input.Name)
        {
            record.Account.Modify(request.Input.Name);

            await _eventPublisher.PublishAsync(
                record.Account.ToUpdatedDto(oldName),
                record.Account.Id,
                record.Account.NextSequence(),
                cancellationToken);
        }

        record.Modify(request.Input.Classification);
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.ExpenseNotFound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.ExpenseNotFound);
        }
        return Response.SuccessEdit(record.ToModel());
    }
}
