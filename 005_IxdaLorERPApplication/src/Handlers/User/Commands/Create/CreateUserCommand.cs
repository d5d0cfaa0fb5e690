/*
 * Creates a user after a permission check. It first resolves the requested group and department,
 * and answers BadRequest if either is missing. It then hashes the trimmed password, builds the
 * user with it, marks that password as temporary and sets the email. Finally it adds the user,
 * publishes a created event numbered 1, and commits everything in one CompleteAsync call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Users.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.User.Commands.Create;

public record CreateUserCommand(InputModel Input) : ICommand<OutputModel>;

public class CreateUserCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher,
    IPasswordHasherService passwordHasher)
    : ICommandHandler<CreateUserCommand, OutputModel>
{
    public async Task<Response<OutputModel>> Handle(
        CreateUserCommand request,
        CancellationToken cancellationToken)
    {
        if (!currentUser.HasPermission(EnumPermission.AddUser))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        var input = request.Input;

        var foundGroup = await unitOfWork.Groups.FindAsync(input.GroupId, true);
        if (foundGroup is null)
            return Response.Fail(ResponseState.BadRequest, Messages.GroupNotFound);

        var foundDepartment = await unitOfWork.Departments.FindAsync(input.DepartmentId, false);
        if (foundDepartment is null)
            return Response.Fail(ResponseState.BadRequest, Messages.DepartmentNotFound);

        // Trimming before hashing means surrounding spaces in the submitted password are not part
        // of the stored credential.
        var password = passwordHasher.Hash(input.Password.Trim());
        var user = new Core.Entities.User(input.Name, input.Number, password, foundGroup, foundDepartment);
        user.ResetPasswordToTemporary(password);

        user.SetEmail(input.Email);

        await unitOfWork.Users.AddAsync(user);

        // The event uses sequence 1, and SetSequence(1) records the same number on the user so
        // later events continue from it.
        await eventPublisher.PublishAsync(user.ToCreatedDto(), user.Id, 1, cancellationToken);
        user.SetSequence(1);

        await unitOfWork.CompleteAsync();

        // The response is built from the user after the commit.
        return Response.SuccessCreate(user.ToModel());
    }
}
