/*
 * Soft-deletes a supplier. After the DeleteSupplier permission check and a lookup by Id, it
 * disables the supplier's account and marks the supplier removed by the current user. It then
 * publishes an account Disabled event and a supplier Deleted event, and saves both changes with
 * one CompleteAsync.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.Delete;

public class DeleteSupplierCommandHandler : ICommandHandler<DeleteSupplierCommand>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public DeleteSupplierCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }
    public async Task<Response> Handle(DeleteSupplierCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.DeleteSupplier))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var supplier = await _unitOfWork.Suppliers.FindAsync(request.Id, true);

        if (supplier == null)
        {
            return Response.Fail(ResponseState.NotFound,
                Messages.SupplierNotFound);
        }

        // The account is disabled and the supplier removed before publishing, so the DTOs below
        // are built from the changed state.
        supplier.Account.Disable();

        supplier.Remove(_currentUser.Id);

        // Each event takes its sequence from its own aggregate's NextSequence, so the account
        // stream and the supplier stream are numbered separately.
        await _eventPublisher.PublishAsync(
            supplier.Account.ToDisabledDto(),
            supplier.Account.Id,
            supplier.Account.NextSequence(),
            cancellationToken);

        await _eventPublisher.PublishAsync(
            supplier.ToDeletedDto(),
            supplier.Id,
            supplier.NextSequence(),
            cancellationToken);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessDelete();

    }
}
