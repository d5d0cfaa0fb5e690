/*
 * Disables an account after four checks: edit permission, that the account exists, that it has a
 * department, and that it has no account details. It then calls Disable with the current user's id
 * and publishes a disabled event stamped with the account's next sequence. After that it commits.
 * A concurrency failure or any other database update failure during the commit is reported as a
 * Conflict with the not-found message.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Commands.Disable;

public class DisableAccountCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher,
    ILogger<DisableAccountCommandHandler> logger) : ICommandHandler<DisableAccountCommand>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;
    private readonly ILogger<DisableAccountCommandHandler> _logger = logger;

    public async Task<Response> Handle(DisableAccountCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditAccount))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var account = await _unitOfWork.Accounts.FindAsync(request.Id);
        if (account is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);
        }

        // An account with no department is treated as shared and refused as forbidden.
        if (account.DepartmentId == null)
        {
            return Response.Fail(ResponseState.Forbidden, Messages.CannotEditSharedAccount);
        }

        if (await _unitOfWork.AccountDetails.HasAccountDetails(request.Id))
        {
            return Response.Fail(ResponseState.Conflict, Messages.HasAccountDetails);
        }

        account.Disable(_currentUser.Id);

        // The event is published before CompleteAsync runs.
        await _eventPublisher.PublishAsync(
            account.ToDisabledDto(),
            account.Id,
            account.NextSequence(),
            cancellationToken);

        // DbUpdateConcurrencyException derives from DbUpdateException, so its catch has to stay
        // first to be reached; today both map to the same response.
        try
        {
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            return Response.Fail(ResponseState.Conflict, Messages.AccountNotFound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail(ResponseState.Conflict, Messages.AccountNotFound);
        }

        return Response.SuccessDelete();
    }
}
