/*
 * Edits a user and publishes an updated event. After the permission check and lookup, the system
 * user takes a short path that only changes its password. Any other user needs a valid group and
 * department; it gets new name, number, password hash, group, department and email. An event
 * carrying the previous name is then published before the commit.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Users.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.User.Commands.Update;

public record UpdateUserCommand(
    Guid Id,
    InputModel Input) : ICommand<OutputModel>;

public class UpdateUserCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher,
    IPasswordHasherService passwordHasher)
    : ICommandHandler<UpdateUserCommand, OutputModel>
{
    public async Task<Response<OutputModel>> Handle(
        UpdateUserCommand request,
        CancellationToken cancellationToken)
    {
        if (!currentUser.HasPermission(EnumPermission.EditUser))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        var foundUser = await unitOfWork.Users.FindAsync(request.Id, true);
        if (foundUser is null)
            return Response.Fail(ResponseState.BadRequest, Messages.UserNotFound);

        var input    = request.Input;
        // A null, empty or whitespace password keeps the stored hash, so e.g. "  " leaves the
        // login unchanged; otherwise the trimmed text is hashed.
        var newPasswordHash = string.IsNullOrWhiteSpace(input.Password)
            ? foundUser.Password
            : passwordHasher.Hash(input.Password.Trim());

        // For the system user only the password is changed, and this happens before group and
        // department are checked. It is committed without publishing any event, so its event
        // sequence does not advance.
        if (foundUser.Name == "مستخدم النظام")
        {
            foundUser.Modify(newPasswordHash);
            await unitOfWork.CompleteAsync();
            return Response.Success(foundUser.ToModel(), Messages.SystemUserEdited);
        }

        var foundGroup = await unitOfWork.Groups.FindAsync(input.GroupId, true);
        if (foundGroup is null)
            return Response.Fail(ResponseState.BadRequest, Messages.GroupNotFound);

        var foundDepartment = await unitOfWork.Departments.FindAsync(input.DepartmentId, false);
        if (foundDepartment is null)
            return Response.Fail(ResponseState.BadRequest, Messages.DepartmentNotFound);

        // Captured before Modify overwrites the name, so the updated event can report both the old
        // and the new name.
        var oldName = foundUser.Name;

        foundUser.Modify(input.Name, input.Number, newPasswordHash, foundGroup, foundDepartment);

        foundUser.SetEmail(input.Email);

        // The sequence comes from NextSequence after the changes are applied; the event is saved
        // by the same commit.
        await eventPublisher.PublishAsync(foundUser.ToUpdatedDto(oldName), foundUser.Id, foundUser.NextSequence(), cancellationToken);

        await unitOfWork.CompleteAsync();

        return Response.SuccessEdit(foundUser.ToModel());
    }
}
