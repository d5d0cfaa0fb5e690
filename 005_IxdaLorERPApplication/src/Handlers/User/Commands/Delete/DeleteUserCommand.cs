/*
 * Soft-deletes a user and publishes a deleted event. The request is rejected when the caller lacks
 * DeleteUser permission or the id is not found. It is also rejected for the system user and for
 * the caller's own account. Otherwise the user is marked deleted, an event numbered by
 * NextSequence is published, and the change is committed.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Users.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.User.Commands.Delete;

public record DeleteUserCommand(Guid Id) : ICommand;

public class DeleteUserCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher)
    : ICommandHandler<DeleteUserCommand>
{
    public async Task<Response> Handle(
        DeleteUserCommand request,
        CancellationToken cancellationToken)
    {
        if (!currentUser.HasPermission(EnumPermission.DeleteUser))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        var foundUser = await unitOfWork.Users.FindAsync(request.Id, true);
        if (foundUser is null)
            return Response.Fail(ResponseState.BadRequest, Messages.UserNotFound);

        // The protected system user is recognised only by this exact Name value.
        if (foundUser.Name == "مستخدم النظام")
            return Response.Fail(ResponseState.Unacceptable, Messages.CannotRemoveSystemUser);

        // Stops a logged-in user from deleting their own account.
        if (foundUser.Id == currentUser.Id)
            return Response.Fail(ResponseState.Unacceptable, Messages.CannotRemoveLoginUser);

        foundUser.Delete();

        // Publishing happens after Delete() and before the commit, so the event and the state
        // change are saved together.
        await eventPublisher.PublishAsync(foundUser.ToDeletedDto(), foundUser.Id, foundUser.NextSequence(), cancellationToken);

        await unitOfWork.CompleteAsync();

        return Response.SuccessDelete();
    }
}
