/*
 * Renames a department and sets its main flag after checking EditDepartment permission, that the
 * department exists, that it would not become a second main department and that the new name is
 * free. The entity is changed in memory, then an Updated event carrying the old name is published
 * at the department's next sequence. One CompleteAsync then saves the change. Any
 * DbUpdateException on commit, including a concurrency conflict, becomes a BadRequest response,
 * and success returns the department as a key-value pair.
 */
#region Imports
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Departments.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.EntityFrameworkCore;
using MediatR;
#endregion

namespace IxdaLor.ERP.Application.Handlers.Department.Commands.Update;

public class UpdateDepartmentCommandHandler
    : ICommandHandler<UpdateDepartmentCommand, KeyValuePair>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateDepartmentCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<KeyValuePair>> Handle(UpdateDepartmentCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(Core.EnumPermission.EditDepartment))
            return Response<KeyValuePair>.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        var department = await _unitOfWork.Departments.FindAsync(request.Id);

        if (department is null)
            return Response<KeyValuePair>.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);

        // Only a change from non-main to main is checked, with this department excluded, so saving
        // an existing main department again with IsMain true passes.
        if (request.Input.IsMain && !department.IsMain && await _unitOfWork.Departments.AnyMainExistsAsync(excludeId: department.Id))
            return Response<KeyValuePair>.Fail(ResponseState.Conflict, Messages.MainDepartmentAlreadyExists);

        // A blank or unchanged name skips the lookup, and excludeId stops the department from
        // matching its own current name.
        if (!string.IsNullOrWhiteSpace(request.Input.Name)
            && request.Input.Name != department.Name
            && await _unitOfWork.Departments.IsNameTakenAsync(request.Input.Name, excludeId: department.Id))
            return Response<KeyValuePair>.Fail(ResponseState.Conflict, Messages.DepartmentNameAlreadyExists);

        // Captured before Modify changes it, so ToUpdatedDto receives the name as it was before
        // the update.
        var oldName = department.Name;
        department.Modify(request.Input.Name, request.Input.IsMain);

        await _eventPublisher.PublishAsync(
            department.ToUpdatedDto(oldName),
            department.Id,
            department.NextSequence(),
            cancellationToken);

        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response<KeyValuePair>.Fail(ResponseState.BadRequest, Messages.DepartmentNotFound);
        }
        catch (DbUpdateException)
        {
            return Response<KeyValuePair>.Fail(ResponseState.BadRequest, Messages.DepartmentNotFound);
        }

        return Response<KeyValuePair>.SuccessEdit(department.ToKeyValuePair());
    }
}
