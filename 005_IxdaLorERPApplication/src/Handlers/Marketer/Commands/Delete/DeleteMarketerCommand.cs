/*
 * Soft-deletes a marketer after checking the DeleteMarketer permission. It disables the linked
 * ledger account and marks the customer and marketer as removed by the current user. It then
 * publishes one event for each of the three aggregates, each numbered with that aggregate's next
 * sequence, and commits.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Marketers.V1;
using IxdaLor.ERP.Application.IRepositories;
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Commands.Delete
{
    public record DeleteMarketerCommand(Guid Id)
        : ICommand;

    public class DeleteMarketerCommandHandler : ICommandHandler<DeleteMarketerCommand>
    {
        readonly IUnitOfWork _unitOfWork;
        readonly ICurrentUser _currentUser;
        readonly IEventPublisher _eventPublisher;

        public DeleteMarketerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response> Handle(DeleteMarketerCommand request, CancellationToken cancellationToken)
        {
            if(!_currentUser.HasPermission(EnumPermission.DeleteMarketer))
                 return Response.Fail(ResponseState.Unauthorized);

            // The code afterwards walks Customer and Account from this result, so they must be
            // reachable from the loaded marketer.
            var marketer = await _unitOfWork.Marketers.FindAsync(request.Id, true);

            // An already soft-deleted marketer is treated as missing, so repeating a delete
            // returns NotFound.
            if (marketer is null || marketer.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Messages.MarketerNotFound);

            // The account is disabled rather than removed, while the customer and marketer are
            // removed under the current user's ID.
            marketer.Customer.Account.Disable();
            marketer.Customer.Remove(_currentUser.Id);
            marketer.Remove(_currentUser.Id);

            // Each event takes NextSequence from its own aggregate, continuing after the sequence
            // stored at creation.
            await _eventPublisher.PublishAsync(
                payload: marketer.Customer.Account.ToDisabledDto(),
                aggregateId: marketer.Customer.Account.Id,
                sequence: marketer.Customer.Account.NextSequence(),
                cancellationToken: cancellationToken);

            await _eventPublisher.PublishAsync(
                payload: marketer.Customer.ToDeletedDto(),
                aggregateId: marketer.Customer.Id,
                sequence: marketer.Customer.NextSequence(),
                cancellationToken: cancellationToken);

            await _eventPublisher.PublishAsync(
                payload: marketer.ToDeletedDto(),
                aggregateId: marketer.Id,
                sequence: marketer.NextSequence(),
                cancellationToken: cancellationToken);


            // State changes and the published events are committed together only after all three
            // publishes have completed.
            await _unitOfWork.CompleteAsync();

            return Response.SuccessDelete();
        }
    }
}
