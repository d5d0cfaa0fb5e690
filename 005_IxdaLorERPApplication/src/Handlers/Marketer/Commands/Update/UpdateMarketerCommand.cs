/*
 * Edits an existing marketer together with its customer and ledger account, after checking the
 * EditMarketer permission and that the marketer, street and marketing area exist. An account event
 * is published only when the name or active flag changes. The customer and marketer are always
 * modified and announced, and each event carries the name from before the change. The unit of work
 * then commits.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Marketers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Marketers;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Commands.Update
{
    public record UpdateMarketerCommand(Guid Id, InputModel Input)
        : ICommand<ExtendOutputModel>;

    public class UpdateMarketerCommandHandler : ICommandHandler<UpdateMarketerCommand, ExtendOutputModel>
    {
        readonly IUnitOfWork _unitOfWork;
        readonly ICurrentUser _currentUser;
        readonly IEventPublisher _eventPublisher;

        public UpdateMarketerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response<ExtendOutputModel>> Handle(UpdateMarketerCommand request, CancellationToken cancellationToken)
        {
            if(!_currentUser.HasPermission(EnumPermission.EditMarketer))
                 return Response.Fail<ExtendOutputModel>(ResponseState.Unauthorized);

            // Despite its name, this variable holds the marketer being edited; soft-deleted
            // marketers count as not found.
            var supplier = await _unitOfWork.Marketers.FindAsync(request.Id, true);

            if (supplier is null || supplier.IsDeleted)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.MarketerNotFound);

            // Unlike the create handler, the street here is looked up without a Street type
            // filter.
            var street = await _unitOfWork.Places.FindAsync(request.Input.StreetId, false);
            if (street is null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.StreetNotFound);

            var marketingArea = await _unitOfWork.Places.FindAsync(request.Input.MarketingAreaId, false);
            if (marketingArea is null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.MarketingAreaNotFound);

            // Captured before any modification, so every updated event below can report the
            // previous name even after Modify replaces it.
            var oldName = supplier.Customer.Account.Name;

            // The account event is skipped when neither name nor active flag differs, so its
            // sequence only advances on a real account change.
            if(supplier.Customer.Account.Name != request.Input.Name
                || supplier.Customer.Account.IsActive != request.Input.IsActive)
            {
                supplier.Customer.Account.Modify(request.Input.Name, request.Input.IsActive);

                await _eventPublisher.PublishAsync(
                    payload: supplier.Customer.Account.ToUpdatedDto(oldName),
                    aggregateId: supplier.Customer.Account.Id,
                    sequence: supplier.Customer.Account.NextSequence(),
                    cancellationToken: cancellationToken);
            }
            // Customer fields are always overwritten from the input, whether or not anything
            // changed.
            supplier.Customer.Modify(
            allowedValue: request.Input.AllowedValue,
                maximumPaymentPeriod: request.Input.MaximumPaymentPeriod,
                number: request.Input.Number,
                phoneNumber: request.Input.PhoneNumber,
                isVIP: request.Input.IsVIP,
                isCompletedData: request.Input.IsCompletedData,
                email: request.Input.Email,
                note: request.Input.Note,
                startDate: request.Input.StartDate,
                _currentUser.Id,
                secondPhoneNumber: request.Input.SecondPhoneNumber,
                null ,
                1);

            supplier.Modify(
                street: street,
                marketingArea: marketingArea,
                cardNumber: request.Input.CardNumber,
                passportNumber: request.Input.PassportNumber,
                classification: request.Input.Classification,
                _currentUser.Id
                );

            // The customer and marketer events are published unconditionally, each with its own
            // next sequence and the old name.
            await _eventPublisher.PublishAsync(
                payload: supplier.Customer.ToUpdatedDto(oldName),
                aggregateId: supplier.Customer.Id,
                sequence: supplier.Customer.NextSequence(),
                cancellationToken: cancellationToken);

            await _eventPublisher.PublishAsync(
                payload: supplier.ToUpdatedDto(oldName),
                aggregateId: supplier.Id,
                sequence: supplier.NextSequence(),
                cancellationToken: cancellationToken);


            // Commits the modifications after all events have been published.
            await _unitOfWork.CompleteAsync();

            return Response.SuccessEdit(supplier.ToExtendModel());
        }
    }
}
