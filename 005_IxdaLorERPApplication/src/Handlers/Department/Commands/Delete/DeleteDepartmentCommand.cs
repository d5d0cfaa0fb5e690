/*
 * Deletes a department once the user holds DeleteDepartment permission and the department has no
 * items, no accounts and no child departments. The removal and a Deleted event at the department's
 * next sequence are staged before a single CompleteAsync. A foreign-key violation raised on commit
 * is returned as Unacceptable rather than thrown.
 */
#region Imports
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Departments.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.EntityFrameworkCore;
using MediatR;
#endregion

namespace IxdaLor.ERP.Application.Handlers.Department.Commands.Delete;

public record DeleteDepartmentCommand(Guid Id) : ICommand;

public class DeleteDepartmentCommandHandler
    : ICommandHandler<DeleteDepartmentCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteDepartmentCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response> Handle(DeleteDepartmentCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(Core.EnumPermission.DeleteDepartment))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        var department = await _unitOfWork.Departments.FindAsync(request.Id);

        if (department is null)
            return Response.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);

        if (await _unitOfWork.Departments.HasItemAsync(request.Id))
            return Response.Fail(ResponseState.Unacceptable, Messages.DepartmentHasItem);
        if (await _unitOfWork.Departments.HasAccountsAsync(request.Id))
            return Response.Fail(ResponseState.Unacceptable, Messages.DepartmentHasItem);
        // Children are looked up by Number rather than Id, because the create handler builds each
        // child number by appending a segment to the parent's number.
        if (await _unitOfWork.Departments.HasChildrenAsync(department.Number))
            return Response.Fail(ResponseState.Unacceptable, "لا يمكن حذف قسم لديه أقسام فرعية");

        await _unitOfWork.Departments.RemoveAsync(department);

        // Uses department.NextSequence() rather than a fixed value. Only creation and backfill use
        // sequence 1.
        await _eventPublisher.PublishAsync(
            department.ToDeletedDto(),
            department.Id,
            department.NextSequence(),
            cancellationToken);

        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateException ex) when (IsForeignKeyViolation(ex))
        {
            return Response.Fail(ResponseState.Unacceptable, Messages.DepartmentHasItem);
        }

        return Response.SuccessDelete();
    }

    /// <summary>
    /// Matches foreign-key wording in the error text, which covers a reference added after the
    /// item, account and child checks ran. Any other DbUpdateException passes through to the
    /// caller.
    /// </summary>
    private static bool IsForeignKeyViolation(DbUpdateException ex)
    {
        var message = ex.InnerException?.Message ?? ex.Message;
        return message.Contains("REFERENCE constraint", StringComparison.OrdinalIgnoreCase)
            || message.Contains("FOREIGN KEY", StringComparison.OrdinalIgnoreCase);
    }
}
