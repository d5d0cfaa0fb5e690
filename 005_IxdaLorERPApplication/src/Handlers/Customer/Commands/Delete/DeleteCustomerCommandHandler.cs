/*
 * Removes a customer and disables its ledger account in one unit of work, after checking the
 * delete permission. It publishes a disabled event for the account and a deleted event for the
 * customer. Each event uses its own entity's NextSequence, so each stream continues from the
 * sequence set at creation or by earlier events.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Customer.Commands.Delete
{
    public class DeleteCustomerCommandHandler : ICommandHandler<DeleteCustomerCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public DeleteCustomerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response> Handle(DeleteCustomerCommand request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.DeleteCustomer))
                return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

            // If no customer matches the id, the handler returns NotFound before any change is
            // made.
            var customerResult = await _unitOfWork.Customers.FindAsync(request.Id, true);

            if (customerResult is null)
                return Response.Fail(ResponseState.NotFound, Messages.CustomerNotFound);

            // The account is disabled rather than removed, and its state changes before its DTO is
            // built. This lets the published event reflect the disabled account.
            customerResult.Account.Disable();
            customerResult.Remove(_currentUser.Id);

            // نشر حدث تعطيل الحساب
            await _eventPublisher.PublishAsync(
                customerResult.Account.ToDisabledDto(),
                customerResult.Account.Id,
                customerResult.Account.NextSequence(),
                cancellationToken);

            // The customer's event is published after Remove, so the DTO is built from the removed
            // state.
            await _eventPublisher.PublishAsync(
                customerResult.ToDeletedDto(),
                customerResult.Id,
                customerResult.NextSequence(),
                cancellationToken);

            // The commit comes after both publishes. The two changes are saved together.
            await _unitOfWork.CompleteAsync();

            return Response.SuccessDelete();
        }
    }
}
